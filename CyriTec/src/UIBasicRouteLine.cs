/*
 * Base for route-map line pieces. It holds the owning UIRoute and a visibility flag, and leaves
 * point drawing and the line name to subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicRouteLine {
	protected readonly UIRoute route;
    private bool _visible = true;
	
    public UIBasicRouteLine(UIRoute route) {
		this.route = route;
    }

	public abstract void draw(List<Vector2> curRouetPoints, ref bool curPointsAreInRange);

	public void setVisible(bool visible) {
		_visible = visible;
	}

	public bool isVisible() {
		return _visible;
	}

	protected abstract string getLineName();
}
