/*
 * Keeps two sets of per-property debug display flags for one SimulationObject, packed one bit per
 * property index into byte arrays. Bit i lives in byte i / 8 at bit position i % 8, counted from
 * the least significant bit. AddProperty grows both arrays as the property count rises, and shifts
 * bits upward when a property is inserted before the end. The four Display switches are plain
 * settings for the object as a whole.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Simulation;

namespace Cyrotor.Unity.Simulation
{
    public class SimulationObjectDebugInfo
    {
        private SimulationObject simulationObject;

        // arrays to set and use boolean in the integer. we are suposing that we have a lot of properies and using a node is more heavy
        // For temporary debug 8 time less data.

        private byte[] displayPropertyModifiers;
        private byte[] displayPropertyContent;

        public SimulationObjectDebugInfo(SimulationObject simulationObject)
        {
            this.simulationObject = simulationObject;
            // One byte per eight properties, plus one. For example, 10 properties give 2 bytes,
            // which is 16 flags.
            int arrayLength = simulationObject.Properties.Count / 8 + 1;
            this.displayPropertyModifiers = new byte[arrayLength];
            this.displayPropertyContent = new byte[arrayLength];
        }

        public bool DisplayDependencies { get; set; }

        public bool DisplayContent { get; set; }

        public bool DisplayChildren { get; set; }

        public bool DisplayProperties { get; set; }

        public bool DisplayPropertyModifier(int propertyIndex)
        {
            return this.GetBit(propertyIndex, this.displayPropertyModifiers);
        }

        public bool DisplayPropertyContent(int propertyIndex)
        {
            return this.GetBit(propertyIndex, this.displayPropertyContent);
        }

        public void SetPropertyModifier(int propertyIndex, bool value)
        {
            this.SetBit(propertyIndex, value, this.displayPropertyModifiers);
        }

        public void SetPropertyContent(int propertyIndex, bool value)
        {
            this.SetBit(propertyIndex, value, this.displayPropertyContent);
        }

        /// <summary>
        /// Grows both arrays by one byte once the property count reaches the number of bits they
        /// hold. For example, 16 properties in 2 bytes trigger a third byte.
        /// </summary>
        internal void AddProperty(int propertyIndex)
        {
            // nombre de Byte a allouer = properties * 8  en nombre de boolean inserable. 
            if (this.simulationObject.Properties.Count >= this.displayPropertyModifiers.Length * 8)
            {
                int newArrayLength = this.displayPropertyModifiers.Length + 1;
                System.Array.Resize(ref this.displayPropertyModifiers, newArrayLength);
                System.Array.Resize(ref this.displayPropertyContent, newArrayLength);
            }

            // No shift is needed unless propertyIndex differs from the current property count.
            if (propertyIndex != this.simulationObject.Properties.Count)
            {
                this.Algo(propertyIndex, ref this.displayPropertyModifiers);
                this.Algo(propertyIndex, ref this.displayPropertyContent);
            }
        }

        /// <summary>
        /// Every bit from position propertyIndex onward takes the value of the next one, and the
        /// last bit is cleared.
        /// </summary>
        internal void RemovePropertyAt(int propertyIndex)
        {
            for (int i = propertyIndex; i < this.displayPropertyContent.Length * 8; i++)
            {
                if (i + 1 < this.displayPropertyContent.Length * 8)
                {
                    this.SetBit(i, this.GetBit(i + 1, this.displayPropertyContent), this.displayPropertyContent);
                    this.SetBit(i, this.GetBit(i + 1, this.displayPropertyModifiers), this.displayPropertyModifiers);
                }
                else
                {
                    this.SetBit(i, false, this.displayPropertyContent);
                    this.SetBit(i, false, this.displayPropertyModifiers);
                }
            }
        }

        /// <summary>
        /// Starting at propertyIndex, bits are moved one place up. In the first byte, bits from
        /// indexBit upward are shifted left and replace the old ones, leaving the new bit clear;
        /// each later byte is shifted left and takes the previous byte's top bit as its bit 0. For
        /// index 10 (byte 1, bit 2) with byte 0b00000101, the mask 0b11111100 keeps 0b00000100,
        /// which shifts to 0b00001000, and with the low bits kept the byte is 0b00001001.
        /// </summary>
        private void Algo(int propertyIndex, ref byte[] array)
        {
            byte leftMask = 128; // ex 10000000
            int indexArray = propertyIndex / 8;
            int indexBit = propertyIndex % 8;
            int saveLeftMostBit = array[indexArray] & leftMask;
            byte leftShiftMask = (byte)(255 << indexBit);
            leftShiftMask = (byte)(array[indexArray] & leftShiftMask);
            leftShiftMask <<= 1;
            array[indexArray] = (byte)((array[indexArray] & ~(255 << indexBit)) | leftShiftMask);
            int saveLeftMostBit2 = 0;
            indexArray++;
            for (; indexArray < array.Length; indexArray++)
            {
                saveLeftMostBit2 = array[indexArray] & leftMask;
                array[indexArray] = (byte)(array[indexArray] << 1);
                if (saveLeftMostBit > 0)
                    array[indexArray]++;
                saveLeftMostBit = saveLeftMostBit2;
            }
        }

        /// <summary>
        /// For index 10 this reads byte 1 with mask 1 &lt;&lt; 2 = 4. An index past the array
        /// throws IndexOutOfRangeException.
        /// </summary>
        private bool GetBit(int propertyIndex, byte[] array)
        {
            int indexArray = propertyIndex / 8;
            int indexBit = propertyIndex % 8;
            byte item = array[indexArray];

            return ((item & (1 << indexBit)) > 0);
        }

        /// <summary>
        /// Only the one bit changes. Setting index 10 ORs 4 into byte 1; clearing it ANDs byte 1
        /// with ~4.
        /// </summary>
        private void SetBit(int propertyIndex, bool value, byte[] array)
        {
            int indexArray = propertyIndex / 8;
            int indexBit = propertyIndex % 8;
            byte savedBit = (byte)array[indexArray];
            if (value)
                array[indexArray] = (byte)(savedBit | (1 << indexBit));
            else
                array[indexArray] = (byte)(savedBit & ~(1 << indexBit));
        }
    }
} 
