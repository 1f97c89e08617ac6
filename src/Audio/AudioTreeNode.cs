/*
 * Named node in a tree of events and samples, with a parent link used to build paths and a child
 * list searched by name.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

namespace Audio
{
	public class AudioTreeNode
	{
		public string Name = "New Audio Node";
	
		public AudioEvent Event;
		public AudioSample Sample;
	
		public AudioTreeNode Parent;
		public List<AudioTreeNode> Children = new List<AudioTreeNode>();

		public AudioTreeNode()
		{
		}
	
		public AudioTreeNode(string name)
		{
			Name = name;
		}
		
		public static char[] PathSeparators = new char[] { '/', '\\' };
		
		/// <summary>
		/// Splits off only the first segment, so "Music/Menu/Loop" matches a child "Music" and
		/// passes "Menu/Loop" down; the first child with that name wins, and no match returns null.
		/// </summary>
		public AudioTreeNode GetNodeByName(string name)
		{
			string[] nameParts = name.Split(PathSeparators, 2);
		
			foreach(AudioTreeNode candidate in Children)
			{
				if(candidate.Name == nameParts[0])
				{
					if(nameParts.Length > 1)
					{
						return candidate.GetNodeByName(nameParts[1]);
					}
					else
					{
						return candidate;
					}
				}
			}
		
			return null;
		}
		
		/// <summary>
		/// The path starts with the root's own name, e.g. "Events/Music/Loop".
		/// </summary>
		public string GetNodePath()
		{
			if(Parent == null)
			{
				return Name;
			}
			else
			{
				return string.Format("{0}/{1}", Parent.GetNodePath(), Name);
			}
		}
	}
}
