/*
 * Marks list values in XMLNode trees, so path lookups can index them.
 */
using UnityEngine;
using System.Collections;

public class XMLNodeList : ArrayList {
    public XMLNodeList()
        : base() {
    }
}
