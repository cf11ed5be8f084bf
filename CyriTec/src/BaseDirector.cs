/*
 * Abstract base for director components; it adds no members.
 */
using UnityEngine;

public abstract class BaseDirector : GARRETRAMonoBehaviour
{

}
