// What `show` prints besides the interface: the game's state, the player's bus, the time of day and the rain.
using System.Globalization;
using System.Text;

namespace Host
{
    public static partial class Ui
    {
        static partial void ShowParts(StringBuilder sb)
        {
            var gc = GameController.Instance;
            // Without a game controller nothing is printed, the parts below included.
            if (gc == null) return;
            sb.AppendLine("state: " + (gc.GameState == null ? "none" : gc.GameState.GetType().Name) + ", mode: " + (gc.gameMode == null ? "none" : gc.gameMode.GetType().Name)
                + ", selected bus: " + gc.player.selectedBusID + ", cash: " + gc.player.cash);
            Registry.ShowDriving(sb);
            Registry.ShowRoute(sb);
            Registry.ShowTraffic(sb);
            Registry.ShowGarage(sb);
            Registry.ShowCareer(sb);
            if (gc.todController != null)
            {
                var rain = gc.todController.rainManager;
                // currentCycleTime is read as a fraction of the day: 0.25 prints 6.0 h. Invariant
                // culture keeps the point as the decimal separator.
                sb.AppendLine("time of day " + (gc.todController.currentCycleTime * 24f).ToString("0.0", CultureInfo.InvariantCulture) + " h, lights "
                    + (gc.todController.IsLightTurnedOn ? "on" : "off") + (rain != null ? ", rain " + rain.CurrentState : ""));
            }
        }
    }
}
