using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// JSON Reader
/// </summary>
/// <example>Hashtable data = JSON.ParseJSON(json);
///TextMessage = data["txt"].ToString();</example>
public class JSON : MonoBehaviour {

	// Parses a json and returns a hashtable with nodes
	//
	// meditation on {} notation
	// each opening { means the start of a new structure but not necessarily a new level or Hashtable
	// first subfield defines which
	// "field":{ ... means a new subfield -> create Hashtable for it
	// {"field":"val" ... means we are in the current level or Hashtable
	// similar List definitions
	// "field":[ ...
	// [ "val","val","val" ... ]
	public static Hashtable ParseJSON(string json)
	{
		// Objects become Hashtable, arrays ArrayList and every value a string. Text outside
		// quotes, including whitespace, is appended to the value as-is.
		Hashtable node = new Hashtable();
		ArrayList stack = new ArrayList();
		ArrayList list = new ArrayList();
		char quote = '"';
		bool inquote = false;
		bool escapequote = false;
		string currstring = string.Empty;
		string field = string.Empty;
		bool islist = false;
		
		// Skips the first and last character, expected to be the outer braces, whose content fills
		// the starting node.
		for(int count = 1; count < json.Length - 1; count++)
		{
			char c = json[count];
			
			if(c == quote)
			{
				if(inquote == true) {
					inquote = false;
					// Marks that a quoted string closed, so an empty "" is still stored at the
					// next separator.
					escapequote = true;
				}
				else {
					inquote = true;
					currstring = String.Empty;
				}
			}
			else if(inquote)
				currstring += c;
			else if(c == '{')
			{
				// we are already in a list; add dictionary to the list
				if(islist) {
					node = new Hashtable();
					list.Add(node);
					stack.Add(list);
					islist = false;
				}
				// otherwise we are in a dictionary; add new to current level
				// and make it the current level
				else {
					node[field] = new Hashtable();
					stack.Add(node);
					node = (Hashtable) node[field];
					field = String.Empty;
				}
			}
			else if(c == '[')
			{
				// we are already in a list; add list to the list
				if(islist) {
					list.Add(new ArrayList());
					stack.Add(list);
					list = (ArrayList) list[list.Count - 1];
				}
				// otherwise set a new list in the current dictionary
				// with current field as key
				else {
					list = new ArrayList();
					stack.Add(node);
					node[field] = list;
					field = String.Empty;
				}
				islist = true;
			}
			else if(c == ']' || c == '}')
			{
				// the currentstring has something e.g. complete list: [1,2,3]
				// last element of list = 3
				if(escapequote || currstring.Length > 0) {
					if(islist)
						list.Add(currstring);
					//or single field like "a":"a" so this is a cross quote
					else {
						node[field] = currstring;
						field = String.Empty;
					}
					escapequote = false;
					currstring = String.Empty;
				}
				
				// Returns to the container that was current before the matching opening bracket.
				object obj = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				
				if(obj is Hashtable) {
					node = (Hashtable) obj;
					islist = false;
				} else {
					list = (ArrayList) obj;
					islist = true;
				}
			}
			else if(c == ':')
			{
				// The text collected before the colon becomes the key for the next value.
				field = currstring;
				escapequote = false;
				currstring = String.Empty;
			}
			else if(c == ',')
			{
				//next item please
				if(escapequote || currstring.Length > 0) {
					if(islist)
						list.Add(currstring);
					else {
						node[field] = currstring;
						field = String.Empty;
					}
					escapequote = false;
					currstring = String.Empty;
				}
			}
			else
				currstring += c;
		}
		//Final item cross quote
		if(escapequote || currstring.Length > 0) {
			if(islist)
				list.Add(currstring);
			else {
				node[field] = currstring;
				field = String.Empty;
			}
			escapequote = false;
		}
		return node;
	}
}
