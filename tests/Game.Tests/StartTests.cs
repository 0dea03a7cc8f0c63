/*
 * Starts the game twice on one device and checks that the 50 starter coins and the token from the
 * first start carry over.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void Job01_FirstStartRegistersAndSyncsStarterCoins_LaterStartKeepsThem()
        {
            using var device = new Device();
            // With toMenu false, the loading screen stays visible for the next assertion.
            var game = device.Start(toMenu: false);
            Assert.Contains("LOADING", game.Screen());
            game.WaitFor(() => game.Shows("MainMenu/PlayButton"), 30);
            game.WaitFor(() => game.Coins == 50);
            Assert.Contains("Inventing: Fire", game.Screen());
            string token = game.Token;
            Assert.NotEqual("", token);
            game.Wait(5);

            // Same device, so the first start's token is expected back.
            var again = device.Start();
            again.Wait(3);
            Assert.Equal(50, again.Coins);
            Assert.Equal(token, again.Token);
            Assert.Equal(50, device.Balance(token));
        }
    }
}
