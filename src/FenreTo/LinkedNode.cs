/*
 * Graph node produced by LinkedMapGenerator. It holds a world position, a slope and a type byte,
 * outgoing links in neighbours, and scratch fields for a search: scores, open and closed flags,
 * and a parent. Reset clears that scratch state. CloneNoNeighbours copies index, position, slope
 * and type into a node with an empty neighbour list.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;
using System;


namespace FenreTo
{
    public class LinkedNode
    {
        public Int32 uniqueIndex = 0; //for heapsort (sorted by int in openList)

        public float x;
        public float y;
        public float z;

        public float slope;

        public byte type = 1;

        public LinkedList<LinkedNode> neighbours = new LinkedList<LinkedNode>();
        public bool marked = false;
        public bool visited = false;

        public float f = 0;
        public float g = 0;
        public float h = 0;
        public bool opened = false;
        public bool closed = false;
        public bool goal = false;
        public LinkedNode parent = null;
        public bool reduced = false;



        public Vector3 GetVector3()
        {
            return new Vector3(x,y,z);
        }


        public override string ToString()
        {
            return "( x:" + this.x + " , y: " + this.y + " , z: " + this.z +  ", s: " + this.slope+ " , neighbours: " + this.neighbours.Count + ")";
        }
        
        public LinkedNode CloneNoNeighbours()
        {
            LinkedNode node = new LinkedNode
            {
                uniqueIndex = this.uniqueIndex,
                x = this.x,
                y = this.y,
                z = this.z,
                slope = this.slope,
                type = this.type,
                neighbours = new LinkedList<LinkedNode>()
            };
            return node;
        }




        /// <summary>
        /// uniqueIndex, position, slope, type, neighbours and reduced are left as they are.
        /// </summary>
        public void Reset()
        {
            marked = false;
            visited = false;
            f = 0;
            g = 0;
            h = 0;
            opened = false;
            closed = false;
            goal = false;
            parent = null;
        }

    }
}
