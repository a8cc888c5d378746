/*
 * Empty event data for a Steam shutdown event; it carries no fields.
 */
namespace Cyrotor.Unity.Steam
{
    using System;

    public class SteamShutdownEventArgs : EventArgs
    {
    }
}
