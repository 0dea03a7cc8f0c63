using System.IO;
using Xunit;

namespace Game.Tests
{
    public class JobTestsA
    {
        [Fact]
        public void Explore()
        {
            using var device = new Device();
            var game = device.Start();
            var sb = new System.Text.StringBuilder();
            void S(string label) { sb.AppendLine("#### " + label + " coins=" + game.Coins); sb.Append(game.Screen()); }
            S("menu");
            foreach (var c in new[] { "click Tutorial0/PlayButton", "click LevelButton", "click PuzzleButton", "wait 8", "drag 328,1560 914,1560 328,974 914,974", "wait 5" })
            { game.Do(c); S(c); }
            File.WriteAllText("/tmp/ta/explore.txt", sb.ToString() + "\n\nLOG\n" + game.Log);
        }
    }
}
