/*
 * Parses a comma-separated tag list into interned tokens plus two per-token flag bitsets, one for
 * a leading '!' and one for a leading '#', and writes the list back in the same form. Flags are
 * packed eight tokens per byte: token i sits at bit i % 8 of byte i / 8. Parse must run before
 * Length, the indexer, Contains or IsNullOrEmpty, since they all read the array it creates.
 */
using System;
using System.Text;
using UnityEngine;


namespace Cyrotor.Path {


    public class PathTokens {


        private const char Separator = ',';


        private StaticString[] pathTokens;
        /// <summary>
        /// One bit per token, set when the token had a '!' prefix. globalTokens does the same for
        /// '#'.
        /// </summary>
        private byte[] invertedTokens;
        private byte[] globalTokens;


        public PathTokens() {
        }


        public bool IsNullOrEmpty {
            get {
                return this.pathTokens.Length == 0;
            }
        }


        public int Length {
            get {
                return this.pathTokens.Length;
            }
        }


        public StaticString this[int index] {
            get {
                return this.pathTokens[index];
            }
        }


        /// <summary>
        /// Compares the stripped tokens by interned handle, so flags are ignored: after parsing
        /// '!A', Contains("A") is true.
        /// </summary>
        public bool Contains(StaticString tag) {
            for (int i = 0; i < this.pathTokens.Length; i++) {
                if (this.pathTokens[i] == tag) {
                    return true;
                }
            }
            return false;
        }


        public void Parse(string tokens) {

            // Empty entries are dropped, so 'A,,B' yields two tokens and an empty input yields
            // none.
            string[] strings = tokens.Split(new char[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

            this.pathTokens = new StaticString[strings.Length];

            // One byte per started group of eight: 8 tokens need 1 byte, 9 need 2, and 0 need
            // none.
            int length = Mathf.CeilToInt((float)strings.Length / 8);
            this.invertedTokens = new byte[length];
            this.globalTokens = new byte[length];

            bool hasSpecialTokens = false;

            int parse = 0;
            int currentByte = 0;
            int currentBit = 0;

            for (int i = 0; i < strings.Length; i++) {

                currentByte = i / 8;
                currentBit = i % 8;

                parse = 0;
                // Prefixes may repeat and mix in any order. Each pass consumes one '!' or '#' and
                // stops at the first other character. Example: '#!A' sets both bits and leaves
                // parse at 2, so the token is 'A'.
                do {
                    hasSpecialTokens = false;
                    switch (strings[i][parse]) {
                        case '!':
                            hasSpecialTokens = true;
                            parse++;
                            this.SetBit(this.invertedTokens, true, currentBit, currentByte);
                            break;
                        case '#':
                            hasSpecialTokens = true;
                            parse++;
                            this.SetBit(this.globalTokens, true, currentBit, currentByte);
                            break;
                    }

                } while (hasSpecialTokens);

                if (parse > 0) {
                    this.pathTokens[i] = strings[i].Substring(parse);
                } else {
                    this.pathTokens[i] = strings[i];
                }
            }

        }


        public override string ToString() {

            StringBuilder sb = new StringBuilder();

            int currentByte = 0;
            int currentBit = 0;

            for (int i = 0; i < this.pathTokens.Length; i++) {
                
                currentByte = i / 8;
                currentBit = i % 8;

                if (i > 0) {
                    sb.Append(Separator);
                }

                // '!' is always written before '#', so '#!A' comes back as '!#A'.
                if (this.GetInvertedBit(currentBit, currentByte)) {
                    sb.Append("!");
                }

                if (this.GetGlobalBit(currentBit, currentByte)) {
                    sb.Append("#");
                }

                sb.Append(this.pathTokens[i].ToString());
            }

            return sb.ToString();

        }


        public bool GetGlobalBit(int bitIndex, int byteIndex) {
            return this.GetBit(this.globalTokens, bitIndex, byteIndex);
        }


        public bool GetInvertedBit(int bitIndex, int byteIndex) {
            return this.GetBit(this.invertedTokens, bitIndex, byteIndex);
        }


        /// <summary>
        /// bitIndex must be 0 to 7 and byteIndex within the array; any set bit gives true.
        /// </summary>
        private bool GetBit(byte[] tab, int bitIndex, int byteIndex) {

            byte value = tab[byteIndex];

            return ((value & (1 << bitIndex)) > 0);

        }


        private void SetBit(byte[] tab, bool value, int bitIndex, int byteIndex) {

            byte bitWiseValue = tab[byteIndex];

            tab[byteIndex] = (byte)(bitWiseValue | (1 << bitIndex));    // We use OR to preserve already set bits

        }

    }

}
