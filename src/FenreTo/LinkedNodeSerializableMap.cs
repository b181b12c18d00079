/*
 * Serializable wrapper holding a node list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace FenreTo
{
    [Serializable]
    public class LinkedNodeSerializableMap
    {
        public List<LinkedNodeSerializable> nodes = new List<LinkedNodeSerializable>();
    }
}
