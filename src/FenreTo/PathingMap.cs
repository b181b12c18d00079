/*
 * Plain serializable records that store a pathing map and its per-node data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace FenreTo {
	[Serializable]
	public class PathingMapNodeSerializable {
		/// <summary>
		/// Coordinates are 16-bit, so each must lie between -32768 and 32767.
		/// </summary>
		public Int16 X;
		public Int16 Y;
		public double H;
		public byte S;

		public byte Nt; // type
		public byte Ns; // subtype
	}

	[Serializable]
	public class PathingMapSerializable {
		public double genX;
		public double genY;
		public int width;
		public int height;
		public int sceneId;
		public List<PathingMapNodeSerializable> nodes;

		/// <summary>
		/// Leaves nodes null, unlike the sized constructor.
		/// </summary>
		public PathingMapSerializable() { }

		public PathingMapSerializable(int width, int height) {
			this.width = width;
			this.height = height;
			this.nodes = new List<PathingMapNodeSerializable>();
		}
	}
}
