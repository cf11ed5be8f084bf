/// <summary>
/// Indexes the four wheels, values zero to three in declared order.
/// </summary>
public enum WheelIndex
{
	FL,
	FR,
	RL,
	RR
}
