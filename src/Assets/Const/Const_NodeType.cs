using System;
using System.Linq;

namespace Assets.Const
{
    //used to determine on which type of terrain a creature will spawn
    public class NodeType
    {
        public const int Blocked = 1;
        public const int Walkable = 2;
    }
    /*
    These are the walkable subtypes on the world map.
    */

    public class NodeSubtype
    {
        public const int Land = 1;
        public const int ShallowWater = 2;
        public const int Void = 3;
        public const int DeepWater = 4;
    }

    /*
        This is what the linkednode is going to be. The pathing will be performed node by node, so this will behave as it was created with node types FROM and TO... e.g. if the node is walkable from land to deepwater, the pathing should take /deepwater cost/ in this node
    */
    public class LinkedNodeType
    {
        /// <summary>
        /// Blocked is 0 here but 1 in NodeType. The walkable values match NodeSubtype one to one.
        /// </summary>
        public const int Blocked = 0;
        public const int Land = 1;
        public const int ShallowWater = 2;
        public const int Void = 3;
        public const int DeepWater = 4;



        /// <summary>
        /// Set apart from the terrain values so it cannot clash with any subtype number.
        /// </summary>
        public const int SlopeTooSteep = 250;
        /// <summary>
        /// Collapses a node type and subtype into one linked value. An unknown type, or a walkable
        /// node with an unknown subtype, is treated as Blocked.
        /// </summary>
        public static int FromNodeTypes(int type, int subtype)
        {
            if(type == NodeType.Blocked)
            {
                return LinkedNodeType.Blocked;
            }
            if(type == NodeType.Walkable)
            {
                if(subtype == NodeSubtype.Land)
                {
                    return LinkedNodeType.Land;
                }
                if (subtype == NodeSubtype.ShallowWater)
                {
                    return LinkedNodeType.ShallowWater;
                }
                if (subtype == NodeSubtype.DeepWater)
                {
                    return LinkedNodeType.DeepWater;
                }
                if (subtype == NodeSubtype.Void)
                {
                    return LinkedNodeType.Void;
                }
            }
            return LinkedNodeType.Blocked;
        }
    }
}
