using System.IO;
using Xunit;
namespace Game.Tests
{
    public class ScratchTb
    {
        [Fact]
        public void Explore()
        {
            using var device = new Device();
            var game = device.Start();
            game.Wait(5);
            File.WriteAllText("/tmp/tb/s1.txt", game.Screen() + "\n-----\n" + game.Log);
            game.Do("click ContinueButton", "wait 8");
            File.WriteAllText("/tmp/tb/s2.txt", game.Screen());
            var g2 = device.Start();
            g2.Wait(3);
            File.WriteAllText("/tmp/tb/s3.txt", g2.Screen() + "\n-----\n" + g2.Log);
        }
    }
}
