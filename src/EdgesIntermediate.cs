using System;
using System.Collections.Generic;

/// <summary>
/// One entry of a shadow object's edge-to-faces map in a form that can be serialised.
/// </summary>
[Serializable]
public class EdgesIntermediate
{
	public Edge edge;
	public List<int> faces;
}
