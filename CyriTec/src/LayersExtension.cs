/*
 * Each method calls Add with one fixed layer name and returns its result, so calls can be chained
 * to build up a layer set.
 */
using UnityEngine;

/// <summary>
/// GARRETRA specific extension for the Layers class. Contains extension methods for easily adding the most common layers.
/// </summary>
public static class LayersExtension {

    public static Layers AddStatic(this Layers obj) {
        return obj.Add("Static");
    }

    public static Layers AddGround(this Layers obj) {
        return obj.Add("Ground");
    }

    public static Layers AddWalkable(this Layers obj) {
        return obj.Add("WalkableSurface");
    }

    /// <summary>
    /// Same result as calling AddStatic, AddWalkable and AddGround in that order.
    /// </summary>
    public static Layers AddAllStatics(this Layers obj) {
        return obj.AddStatic().AddWalkable().AddGround();
    }

    public static Layers AddDynamics(this Layers obj) {
        return obj.Add("Dynamic");
    }

    public static Layers AddVehicleInteriors(this Layers obj) {
        return obj.Add("VehicleInterior");
    }

    /// <summary>
    /// The layer added is named CharProxy, not Characters.
    /// </summary>
    public static Layers AddCharacters (this Layers obj) {
        return obj.Add ("CharProxy");
    }

    public static Layers AddVehicles(this Layers obj) {
        return obj.Add("Vehicle");
    }
    
    public static Layers AddInteractibles(this Layers obj) {
        return obj.Add("Interactible");
    }


}
