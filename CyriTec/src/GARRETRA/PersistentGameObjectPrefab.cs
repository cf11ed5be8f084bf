using UnityEngine;

namespace GARRETRA
{
    /// <summary>
    /// drop a prefab here and that prefab will be placed in the PersistentGameObject.
    /// Useful if you want to add a few gameobjects (like an always there GUI for example) to as many scenes as you want
    /// </summary>
    public class PersistentGameObjectPrefab : MonoBehaviour
    {
        [SerializeField]
        protected GameObject prefab = null;

        private static PersistentGameObjectPrefab _singleInstance = null;

        /// <summary>
        /// The first instance wins. Later copies destroy their whole GameObject before
        /// instantiating, so the prefab is spawned once per run.
        /// </summary>
        protected void Awake()
        {
            if (_singleInstance != null && _singleInstance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }
            else
            {
                _singleInstance = this;
            }

            GameObject instance = Instantiate(prefab) as GameObject;
            // Parented under the persistent object so it survives scene loads with it. prefab must
            // be assigned.
            instance.transform.parent = transform;

            //do not destroy
            DontDestroyOnLoad(gameObject);
        }
    }
}
