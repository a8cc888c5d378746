/*
 * An object that writes a snapshot of itself, as text to read or as bytes to compare.
 */
namespace Cyrotor.Unity.Simulation
{
    using System.Text;

    public interface IDumpable
    {
        void DumpAsText(StringBuilder content, string indent = "");

        byte[] DumpAsBytes();
    }
}
