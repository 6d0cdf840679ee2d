using System.Collections.Generic;
using BusSimulator.CustomEVP;

namespace BusSimulator.Modules
{
    /// <summary>
    /// The state of play, one shared instance per state. Entering a state records it in history,
    /// so Back() can return the state before it: a paused state pauses the bus, an ongoing one
    /// runs it and shows the driving HUD. Running again releases only a pause that a state made, so a
    /// bus that the route holds while it switches sections (or that the player paused) stays held.
    /// </summary>
    public abstract class GameState
    {
        public static readonly GameState ON_GOING = new OnGoing();
        public static readonly GameState ON_PAUSED = new OnPaused();
        public static readonly GameState NOT_STARTED = new NotStarted();
        public static readonly GameState ON_LOADING = new OnLoading();

        /// <summary>
        /// The states entered, oldest first; the last one is the current state.
        /// </summary>
        public static List<GameState> history = new List<GameState>();

        // The bus that a paused or loading state paused, for the ongoing state to run again.
        private static BUSSIDRigidbodyPause _pausedBus;

        /// <summary>
        /// Records the state and applies it to the interface and to the bus; either may be null (no
        /// session yet, or no bus spawned).
        /// </summary>
        public void Enter(UIController ui, BUSSIDRigidbodyPause rigidbodyPause)
        {
            history.Add(this);
            Apply(ui, rigidbodyPause);
        }

        protected abstract void Apply(UIController ui, BUSSIDRigidbodyPause rigidbodyPause);

        protected static void PauseBus(BUSSIDRigidbodyPause rigidbodyPause)
        {
            if (rigidbodyPause != null && !rigidbodyPause.pause)
            {
                rigidbodyPause.SetPause(true);
                _pausedBus = rigidbodyPause;
            }
        }

        /// <summary>
        /// The state before this one, taken off the history together with this one (entering it records
        /// it again). With no earlier state, this state itself.
        /// </summary>
        public GameState Back()
        {
            int last = history.LastIndexOf(this);
            if (last < 1)
            {
                return this;
            }

            GameState previous = history[last - 1];
            history.RemoveRange(last - 1, history.Count - (last - 1));
            return previous;
        }

        public class OnGoing : GameState
        {
            protected override void Apply(UIController ui, BUSSIDRigidbodyPause rigidbodyPause)
            {
                if (rigidbodyPause != null && rigidbodyPause == _pausedBus)
                {
                    rigidbodyPause.SetPause(false);
                }
                _pausedBus = null;

                if (ui != null && ui.CarInput != null)
                {
                    ui.CarInput.SetState(HUDState.NORMAL);
                }
            }
        }

        public class OnPaused : GameState
        {
            protected override void Apply(UIController ui, BUSSIDRigidbodyPause rigidbodyPause)
            {
                PauseBus(rigidbodyPause);
            }
        }

        /// <summary>
        /// No session runs (the title screen, or after leaving a game): nothing to apply.
        /// </summary>
        public class NotStarted : GameState
        {
            protected override void Apply(UIController ui, BUSSIDRigidbodyPause rigidbodyPause)
            {
            }
        }

        /// <summary>
        /// A section is streaming in: the bus is held where it is.
        /// </summary>
        public class OnLoading : GameState
        {
            protected override void Apply(UIController ui, BUSSIDRigidbodyPause rigidbodyPause)
            {
                PauseBus(rigidbodyPause);
            }
        }
    }
}
