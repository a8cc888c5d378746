// Stand-in for the Steam client's SteamID: a 64-bit account identifier with value equality.
namespace Cyrotor.Interop.Steamworks
{
    public struct SteamID : System.IEquatable<SteamID>
    {
        public static readonly SteamID Zero = new SteamID(0UL);

        private readonly ulong value;

        public SteamID(ulong value)
        {
            this.value = value;
        }

        public bool IsValid
        {
            // Any nonzero value counts as valid here; the Steam SDK's check also rejects bad
            // account types and universes.
            get { return this.value != 0UL; }
        }

        public static explicit operator ulong(SteamID steamID)
        {
            return steamID.value;
        }

        public static bool operator ==(SteamID left, SteamID right)
        {
            return left.value == right.value;
        }

        public static bool operator !=(SteamID left, SteamID right)
        {
            return left.value != right.value;
        }

        public bool Equals(SteamID other)
        {
            return this.value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is SteamID && this.Equals((SteamID)obj);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }
}
