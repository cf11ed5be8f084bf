using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// This class is used to clone components and settings of a camera.
/// It is helpful to clone camera settings from the main camera.
/// </summary>
public class CloneCamera : GARRETRAMonoBehaviour
{

    /// <summary>
    /// The camera that we want to copy settings from.
    /// </summary>
    public Camera cloneFrom;

    /// <summary>
    /// If this variable is set to true it will automatically look for 
    /// the main camera and copy from it.
    /// </summary>
    public bool cloneFromMainCamera = true;

    /// <summary>
    /// These are the names of the system components that should not be copied.
    /// </summary>
    public List<string> excludedComponentTypes = new List<string>();


    /// <summary>
    /// cloneFromMainCamera decides whether an unset source falls back to the main camera. An
    /// explicit cloneFrom is used in either case.
    /// </summary>
    protected override void onStart()
    {
        if (cloneFromMainCamera)
        {
            searchAndClone();
        }
        else {
            clone(cloneFrom);
        }
    }
    


    protected void searchAndClone()
    {
        // A cloneFrom set in the inspector takes priority even when cloneFromMainCamera is true.
        if (cloneFrom == null)
        {
            // search for the main camera
            cloneFrom = GARRETRACamera.main;
        }

        clone(cloneFrom);
    }



    /// <summary>
    /// Clones the component settings from the input camera.
    /// </summary>
    /// <param name="cam"></param>
    public void clone(Camera cam)
    {

        // If the given camera is null we leave the method here
        if (cam == null)
        {
            return;
        }

        // for each component of the camera we copy it to this camera
        var comps = cam.gameObject.GetComponents<Component>();
        foreach (Component co in comps)
        {

            // Matching uses the short type name without a namespace, so entries in
            // excludedComponentTypes must be written the same way.
            string typeName = co.GetType().Name;
            // we don't want to copy these components
            if (typeName == "Transform" || typeName == "Behaviour")
            {
                continue;
            }
            // we have a list of manually excluded components whose copying should be skipped
            if (excludedComponentTypes.Contains(co.GetType().Name))
            {
                continue;
            }


            // Every remaining component is copied onto this object, the Camera component included.
            Component c = HelperFunctions.copyComponent(co, this.gameObject, true);


            // enabled is copied only when both the source and the copy are Behaviours.
            Behaviour be = co as Behaviour;
            if (be)
            {
                Behaviour bn = c as Behaviour;
                if (bn != null)
                {
                    // We need to set the 'enabled' flag separately due to it not being a member of 'Component'
                    bn.enabled = be.enabled;
                }
            }
        }
    
    
    }

    
}
