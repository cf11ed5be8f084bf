/*
 * Keyed tree whose lookups walk a '>'-separated path through nested XMLNode tables and XMLNodeList
 * lists. A step that lands on a list makes the next step an integer index into it. For example,
 * "items>2>name" takes the list under "items", its third node, and then that node's "name" value.
 */
using UnityEngine;
using System.Collections;
using System;

public class XMLNode : Hashtable {
    public XMLNode()
        : base() {
    }

    /// <summary>
    /// The cast throws if the path ends on a node or string rather than a list.
    /// </summary>
    public XMLNodeList GetNodeList(string path) {
        return (XMLNodeList)GetObject(path);
    }

    public XMLNode GetNode(string path) {
        return (XMLNode)GetObject(path);
    }

    public string GetValue(string path) {
        // Returns null instead of throwing when the path ends on a non-string.
        return GetObject(path) as string;
    }


    private object GetObject(string path) {
        string[] steps = path.Split(new char[] { '>' });
        XMLNode xmlNode = this;
        XMLNodeList xmlNodeList = null;
        bool isList = false;
        for (int i = 0; i < steps.Length; i++) {
            if (isList) {
                // Throws if the step is not an integer or falls outside the list.
                xmlNode = (XMLNode)xmlNodeList[int.Parse(steps[i])];
                isList = false;
            } else {
                object res = xmlNode[steps[i]];

                // Lists stored in the table must be XMLNodeList instances, or the cast below
                // throws.
                if (res is ArrayList) {
                    xmlNodeList = (XMLNodeList)res;
                    isList = true;
                } else {
                    // Ending on a value before the path is finished logs the prefix that was
                    // reached and returns that value instead.
                    if (i != (steps.Length - 1)) {
                        string wantedNode = string.Empty;
                        for (int j = 0; j <= i; j++) {
                            wantedNode += ">" + steps[j];
                        }
                        Debug.Log("xml path search truncated. Wanted: " + path + " got: " + wantedNode);
                    }
                    return res;
                }
            }
        }
        if (isList) {
            return xmlNodeList;
        } else {
            return xmlNode;
        }
    }
}
