/*
 * Keeps two audio trees, Events and Samples, which are not serialized directly, by flattening them
 * into the Nodes list before serialization and rebuilding them afterwards, with eventsIndex and
 * samplesIndex pointing at the two roots.
 */
using UnityEngine;
using System.Collections.Generic;

using Audio;

public class AudioLibrary : ScriptableObject, ISerializationCallbackReceiver
{
	[SerializeField]
	private int eventsIndex;
	
	[SerializeField]
	private int samplesIndex;
	
	[System.NonSerialized]
	public AudioTreeNode Events = new AudioTreeNode("Events");
	
	[System.NonSerialized]
	public AudioTreeNode Samples = new AudioTreeNode("Samples");
	
	public List<SerializedAudioTreeNode> Nodes = new List<SerializedAudioTreeNode>();
	
	public void OnAfterDeserialize()
	{
		Events = ReadNodeFromSerialization(eventsIndex);
		Samples = ReadNodeFromSerialization(samplesIndex);
	}
	
	public void OnBeforeSerialize()
	{
		// Clearing first makes the indices start at 0 on each save.
		Nodes.Clear();
		eventsIndex = WriteNodeToSerialization(Events);
		samplesIndex = WriteNodeToSerialization(Samples);
	}
	
	private AudioTreeNode ReadNodeFromSerialization(int index)
	{
		if(index >= Nodes.Count)
		{
			Debug.Log(string.Format("Error deserializing {0} - Node {1} doesn't exist", name, index));
			return null;
		}
		
		AudioTreeNode node = new AudioTreeNode(Nodes[index].Name);
		node.Event = Nodes[index].Event;
		node.Sample = Nodes[index].Sample;
		
		foreach(int childIndex in Nodes[index].Children)
		{
			AudioTreeNode child = ReadNodeFromSerialization(childIndex);
			child.Parent = node;
			node.Children.Add(child);
		}
		return node;
	}
	
	/// <summary>
	/// Children are written before their parent, so their indices are known when the parent is
	/// stored: a root with two leaf children puts the leaves at 0 and 1 and itself at 2 with
	/// Children [0, 1].
	/// </summary>
	private int WriteNodeToSerialization(AudioTreeNode node)
	{
		SerializedAudioTreeNode serializedNode = new SerializedAudioTreeNode();
		serializedNode.Name = node.Name;
		serializedNode.Event = node.Event;
		serializedNode.Sample = node.Sample;
		
		serializedNode.Children = new int[node.Children.Count];
		for(int i = 0; i < node.Children.Count; i++)
		{
			serializedNode.Children[i] = WriteNodeToSerialization(node.Children[i]);
		}
		
		Nodes.Add(serializedNode);
		return Nodes.Count - 1;
	}
}
