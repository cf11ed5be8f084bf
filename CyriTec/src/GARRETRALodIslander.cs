/// <summary>
/// Empty type; everything it has comes from GARRETRASingleton.
/// </summary>
public class GARRETRALodIslander : GARRETRASingleton<GARRETRALodIslander>
{
}
