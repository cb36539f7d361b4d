// Stand-in for the game's script-hook API: Player (the one local player, handle 0) over the world model.
namespace GTA
{
    public sealed class Player
    {
        internal Player() { }

        public int Handle => 0;

        /// <summary>The player's ped (made by StandIn.Reset).</summary>
        public Ped Character => new Ped(State.PlayerPed);

        public string Name => "Michael";

        public int Money
        {
            get => State.Money;
            set => State.Money = value;
        }

        public int WantedLevel
        {
            get => State.WantedLevel;
            set => State.SetWanted(value);
        }

        public override bool Equals(object obj) => obj is Player;
        public override int GetHashCode() => 0;
    }
}
