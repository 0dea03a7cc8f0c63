// Stand-in for the game server's database: players, devices, gifts and records, kept in one JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace Backend
{
    public sealed class StateRec { public string level; public string puzzle; public string lang; }

    public sealed class PlayerRec
    {
        public int Id;
        public string Email;
        public string FacebookId;
        public int Coins;
        public List<StateRec> States = new List<StateRec>();
        public int DailyStep = -1;
        public string DailyLast;
        public List<string> Invited = new List<string>();
        public string Source;
    }

    public sealed class DeviceRec
    {
        public int Id;
        public string Token;
        public string Secret;
        public int PlayerId;
        public string Uid;
        public string Model;
        public string Platform;
        public string Language;
    }

    public sealed class GiftRec { public int Id; public int PlayerId; public string Name; public int Amount; public string Reason; public bool Committed; }

    public sealed class SessionRec { public int Id; public int DeviceId; public int PlayerId; public string Started; public long DurationMs; }

    public sealed class RecordRec { public int PlayerId; public string Kind; public string Time; public string Body; }

    public sealed class StoreData
    {
        public int NextId = 1;
        public List<PlayerRec> Players = new List<PlayerRec>();
        public List<DeviceRec> Devices = new List<DeviceRec>();
        public List<GiftRec> Gifts = new List<GiftRec>();
        public List<SessionRec> Sessions = new List<SessionRec>();
        public List<RecordRec> Records = new List<RecordRec>();
    }

    public sealed class SeedConfig { public string name; public string value; public string group; }
    public sealed class SeedGift { public string name; public int amount; public string reason; }

    public sealed class Seed
    {
        public JsonElement products;
        public List<SeedConfig> configuration = new List<SeedConfig>();
        public List<SeedGift> gifts = new List<SeedGift>();
    }

    // All access happens under a lock held by the server; every change ends with Save().
    public sealed class Store
    {
        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        readonly string file;
        public readonly StoreData Data;
        public readonly Seed Seed;

        public Store(string dataDir, string seedFile)
        {
            Directory.CreateDirectory(dataDir);
            file = Path.Combine(dataDir, "store.json");
            Data = File.Exists(file) ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(file), Opts) : new StoreData();
            Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), Opts);
        }

        public void Save()
        {
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Data, Opts));
            File.Move(tmp, file, true);
        }

        public int NewId() { return Data.NextId++; }

        static string Random() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant(); }

        public DeviceRec Register(string uid, string model, string platform, string language)
        {
            var p = new PlayerRec { Id = NewId() };
            Data.Players.Add(p);
            foreach (var g in Seed.gifts)
                Data.Gifts.Add(new GiftRec { Id = NewId(), PlayerId = p.Id, Name = g.name, Amount = g.amount, Reason = g.reason });
            var d = new DeviceRec { Id = NewId(), Token = Random(), Secret = Random(), PlayerId = p.Id, Uid = uid, Model = model, Platform = platform, Language = language };
            Data.Devices.Add(d);
            return d;
        }

        public DeviceRec FindDevice(string token, string secret)
        {
            return Data.Devices.FirstOrDefault(d => d.Token == token && CryptographicOperations.FixedTimeEquals(
                System.Text.Encoding.UTF8.GetBytes(d.Secret), System.Text.Encoding.UTF8.GetBytes(secret ?? "")));
        }

        public PlayerRec Player(int id) { return Data.Players.FirstOrDefault(p => p.Id == id); }

        public SeedConfig Config(string name) { return Seed.configuration.FirstOrDefault(c => c.name == name); }

        // login_streak "coin-20,coin-30,..." -> (names, amounts)
        public (string[] names, int[] amounts) Streak()
        {
            var parts = Config("login_streak").value.Split(',');
            return (parts.Select(s => s.Split('-')[0]).ToArray(), parts.Select(s => int.Parse(s.Split('-')[1])).ToArray());
        }

        // The day of the streak that is due (or was claimed today) and the seconds until the next claim.
        public (int step, int remaining) Daily(PlayerRec p, DateTime nowUtc)
        {
            int days = Streak().amounts.Length;
            DateTime today = nowUtc.Date;
            if (p.DailyLast != null)
            {
                DateTime last = DateTime.ParseExact(p.DailyLast, "yyyy-MM-dd", null);
                if (last == today) return (p.DailyStep, (int)Math.Ceiling((today.AddDays(1) - nowUtc).TotalSeconds));
                if (last == today.AddDays(-1)) return ((p.DailyStep + 1) % days, 0);
            }
            return (0, 0);
        }

        public void Record(int playerId, string kind, string body)
        {
            Data.Records.Add(new RecordRec { PlayerId = playerId, Kind = kind, Time = DateTime.UtcNow.ToString("o"), Body = body });
        }
    }
}
