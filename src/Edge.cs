using System;
using System.Collections.Generic;

/// <summary>
/// An edge between two vertex indices of a shadow mesh. The counter is a working tally used while
/// shadow volumes are generated.
/// </summary>
[Serializable]
public class Edge
{
	public int index1;
	public int index2;
	public int counter;

	public Edge(int index1, int index2)
	{
		this.index1 = index1;
		this.index2 = index2;
	}

	/// <summary>
	/// Two edges are equal when they join the same two indices, whichever way round.
	/// </summary>
	public class EdgeEqualityComparer : IEqualityComparer<Edge>
	{
		public bool Equals(Edge a, Edge b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (a == null || b == null)
			{
				return false;
			}
			return (a.index1 == b.index1 && a.index2 == b.index2) || (a.index1 == b.index2 && a.index2 == b.index1);
		}

		public int GetHashCode(Edge edge)
		{
			return Math.Min(edge.index1, edge.index2) * 397 ^ Math.Max(edge.index1, edge.index2);
		}
	}
}
