/*
 * Path over SimulationObjects whose global tag lookups go to SimulationGlobal. ValidateTag checks
 * a set of tags against every token of a path, reading per-token global and inverted flags packed
 * eight to a byte.
 */
namespace Cyrotor.Unity.Simulation
{
    using Cyrotor.Path;

    public class SimulationPath : Path<SimulationObject>
    {
        public SimulationPath(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Returns true only if every token passes, so an empty token list is always valid. Each
        /// token is looked up in the global tags or in the given tags, depending on its global bit;
        /// its inverted bit then flips the result.
        /// </summary>
        public static bool ValidateTag(Tags tags, PathTokens pathTokens)
        {
            bool isTagContained;
            int index, bitIndex;
            for (int i = 0; i < pathTokens.Length; i++)
            {
                // Flags are packed eight per byte: for example token 10 reads byte 1, bit 2.
                index = i / 8;
                bitIndex = i % 8;

                if (pathTokens.GetGlobalBit(bitIndex, index))
                {
                    isTagContained = SimulationGlobal.GlobalTagsContains(pathTokens[i]);
                }
                else
                {
                    isTagContained = tags.Contains(pathTokens[i]);
                }

                // An inverted token passes when the tag is absent, which allows "must not have"
                // conditions.
                if (pathTokens.GetInvertedBit(bitIndex, index))
                {
                    isTagContained = !isTagContained;
                }

                // The first token that fails stops the loop.
                if (!isTagContained)
                {
                    return false;
                }
            }

            return true;
        }

        protected override bool GlobalTagsContains(StaticString tag)
        {
            return SimulationGlobal.GlobalTagsContains(tag);
        }
    }
}
