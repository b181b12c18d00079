/*
 * Defines integer codes for pathing nodes and folds a type and subtype pair into one combined
 * code.
 */
using System;
using UnityEngine;

namespace FenreTo {
	public class LinkedNodeType {
		public const int Blocked = 0;
		public const int Land = 1;
		public const int ShallowWater = 2;
		public const int Void = 3;
		public const int DeepWater = 4;
		/// <summary>
		/// FromNodeTypes never returns this value.
		/// </summary>
		public const int SlopeTooSteep = 250;

		/// <summary>
		/// Walkable nodes map by subtype; Blocked, any unknown type, or a walkable node with an
		/// unlisted subtype all yield LinkedNodeType.Blocked, which is 0 while NodeType.Blocked is
		/// 1.
		/// </summary>
		public static int FromNodeTypes(int type, int subtype) {
			if (type == NodeType.Blocked) {
				return LinkedNodeType.Blocked;
			}

			if (type == NodeType.Walkable) {
				switch (subtype) {
				case NodeSubtype.Land:
					return LinkedNodeType.Land;
				case NodeSubtype.ShallowWater:
					return LinkedNodeType.ShallowWater;
				case NodeSubtype.DeepWater:
					return LinkedNodeType.DeepWater;
				case NodeSubtype.Void:
					return LinkedNodeType.Void;
				}
			}

			return LinkedNodeType.Blocked;
		}
	}

	public class NodeType {
		public const int Blocked = 1;
		public const int Walkable = 2;
	}

	public class NodeSubtype {
		public const int Land = 1;
		public const int ShallowWater = 2;
		public const int Void = 3;
		public const int DeepWater = 4;
	}
}
