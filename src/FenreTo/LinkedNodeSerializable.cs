using System;
using System.Collections.Generic;

namespace FenreTo
{
    /// <summary>
    /// A LinkedNode as written to the map file: index, slope, type, position and the indices of
    /// its neighbours.
    /// </summary>
    [Serializable]
    public class LinkedNodeSerializable
    {
        public int i;
        public byte s;
        public byte t;
        public double x;
        public double y;
        public double z;
        public List<int> n = new List<int>();
    }
}
