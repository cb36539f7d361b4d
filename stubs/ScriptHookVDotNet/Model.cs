// Stand-in for the game's script-hook API: Model (a model name hash; always loaded) and RelationshipGroup.
using System;

namespace GTA
{
    /// <summary>
    /// Unlike ScriptHookVDotNet's Model, there is no Request or IsLoaded here; a model is only its
    /// hash.
    /// </summary>
    public struct Model : IEquatable<Model>
    {
        public Model(int hash) { Hash = hash; }
        public Model(string name) { Hash = State.Joaat(name); }
        public Model(PedHash hash) { Hash = unchecked((int)(long)hash); }
        public Model(VehicleHash hash) { Hash = unchecked((int)(uint)hash); }

        public int Hash { get; }

        public static implicit operator Model(int hash) => new Model(hash);
        public static implicit operator Model(string name) => new Model(name);
        public static implicit operator Model(PedHash hash) => new Model(hash);
        public static implicit operator Model(VehicleHash hash) => new Model(hash);

        public static bool operator ==(Model left, Model right) => left.Hash == right.Hash;
        public static bool operator !=(Model left, Model right) => left.Hash != right.Hash;

        public bool Equals(Model other) => Hash == other.Hash;
        public override bool Equals(object obj) => obj is Model m && Equals(m);
        public override int GetHashCode() => Hash;
        public override string ToString() => "0x" + Hash.ToString("X8");
    }

    /// <summary>
    /// Only the hash is kept; ScriptHookVDotNet's RelationshipGroup also sets relationships between
    /// groups.
    /// </summary>
    public struct RelationshipGroup : IEquatable<RelationshipGroup>
    {
        public RelationshipGroup(int hash) { Hash = hash; }

        public int Hash { get; }

        public static implicit operator RelationshipGroup(int hash) => new RelationshipGroup(hash);

        public bool Equals(RelationshipGroup other) => Hash == other.Hash;
        public override bool Equals(object obj) => obj is RelationshipGroup g && Equals(g);
        public override int GetHashCode() => Hash;
    }
}
