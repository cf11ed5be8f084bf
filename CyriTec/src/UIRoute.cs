/*
 * Draws a bus route on a UI panel as Vectrosity lines. addStreet collects street pieces in route
 * order and adds an intersection wherever consecutive pieces lie on different streets. draw walks
 * the optional start point, the streets and the intersections in that order, and feeds every
 * sampled point to processRouetPoint. That method keeps only the points inside the stored range
 * and turns each unbroken run of them into a line. Each redraw first destroys all earlier lines.
 */
using UnityEngine;

using Vectrosity;

using System;
using System.Collections.Generic;

public class UIRoute : GARRETRAFriendSingleton<Company>.Friend {

    /// <summary>
    /// Sets how draw with useOffset changes the given range by half the line width: Shortened
    /// shrinks it so lines stay inside, and Enlongated grows it.
    /// </summary>
    public enum DrawType {
        Enlongated,
        Shortened
    }

    private const float MAP_HEIGHT = 3000f;
    private const float MAP_WIDTH = 3000f;

    private readonly int _routeID = -1;

    private List<UIStreet> _uiStreets = new List<UIStreet>();
    /// <summary>
    /// Holds one entry for each change of street between consecutive entries in _uiStreets, in the
    /// same order; draw pairs them up by counting those changes.
    /// </summary>
    private List<UIIntersection> _uiIntersections = new List<UIIntersection>();

    private List<VectorLine> _routeLines = new List<VectorLine>();
    private List<VectorLine> _highlightLines = new List<VectorLine>();

    private Company.CompanyData.RouteInfo _routeInfo;
    private string _name;

    private Color _color;

    private float _width;
    private float _highlightWidthAddition;
    private float _segmentLength;

    private RectTransform _parentPanel;

    private DrawType _drawType;
    private Action<UIRoute> _onDestroy;

    private bool _highlighted = false;

    private Pair<float, float> _xRange;
    private Pair<float, float> _yRange;

    /// <summary>
    /// Points of the last run built by draw; earlier runs are cleared once they become lines, so
    /// getRoutePoint indexes only this final run.
    /// </summary>
    private List<Vector2> _curRoutePoints;
    private Vector2? _startPoint = null;
    
    public UIRoute(int routeID, RectTransform parentPanel, float width = 10f, float segmentLength = 10f, float highlightWidthAddition = 4f, DrawType drawType = DrawType.Shortened) 
        : this(routeID, parentPanel, Color.white, width, segmentLength, highlightWidthAddition, drawType) 
    {}

    public UIRoute(int routeID, RectTransform parentPanel, Color color, float width = 10f, float segmentLength = 10f, float highlightWidthAddition = 4f, DrawType drawType = DrawType.Shortened) {
        this._routeID = routeID;

        this._color = color;

        this._width = width;
        this._highlightWidthAddition = highlightWidthAddition;
        this._segmentLength = segmentLength;

        this._parentPanel = parentPanel;
        this._drawType = drawType;
    }

    public int getRouteID() {
        return this._routeID;
    }

    /// <summary>
    /// Fetched from the Company singleton on first use and then cached; a null result is fetched
    /// again on the next call.
    /// </summary>
    public Company.CompanyData.RouteInfo getRouteInfo() {
        if(this._routeInfo == null) {
            this._routeInfo = GARRETRAFriendSingleton<Company>.instance<UIRoute>(this).getBusRoute(this._routeID);
        }

        return this._routeInfo;
    }

    public string getName() {
        if(string.IsNullOrEmpty(this._name)) {
            this._name = this.getRouteInfo().name;
        }

        return _name;
    }

    /// <summary>
    /// Pieces must be added in route order. An intersection is built from the previous street and
    /// its direction only when the street changes, and only then is intersectionStartDist used. A
    /// hidden piece is still stored, so draw keeps its pairing with the intersections.
    /// </summary>
    public void addStreet(Street street, float forwardFactor, float startDistance, float endDistance, float intersectionStartDist, bool hidden = false) {
        if(this._uiStreets.Count > 0) {
            //Add intersection:
            UIStreet prevStreet = this._uiStreets[this._uiStreets.Count - 1];
            
            if(prevStreet.getStreet() != street) {
                float direction = prevStreet.getDirection();
                Intersection attachedIntersection = Intersection.getAttachedIntersection(prevStreet.getStreet(), direction);

                UIIntersection uiIntersection = new UIIntersection(this, attachedIntersection, intersectionStartDist, prevStreet.getStreet(), street);

                this._uiIntersections.Add(uiIntersection);
            }
        }

        //Add street:
        UIStreet uiStreet = new UIStreet(this, street, forwardFactor, this._segmentLength, startDistance, endDistance);

        //Hide if necessary:
        if(hidden) {
            uiStreet.setVisible(false);
        }

        this._uiStreets.Add(uiStreet);
    }

    public RectTransform getParentPanel() {
        return this._parentPanel;
    }

    public Color getColor() {
        return this._color;
    }

    public float getWidth() {
        return this._width;
    }

    public float getHighlightWidthAddition() {
        return this._highlightWidthAddition;
    }

    public bool isHighlighted() {
        return this._highlighted;
    }

    /// <summary>
    /// Only a real change redraws. The redraw is forced and reuses the stored range without the
    /// offset, so a range that was already offset is not shrunk or grown a second time.
    /// </summary>
    public void setHighlighted(bool highlighted) {
        if(this._highlighted != highlighted) {
            this._highlighted = highlighted;
            this.draw(this._xRange, this._yRange, false, true);
        }
    }

    public Pair<float, float> xRange {
        get {
            return new Pair<float, float>(this._xRange.first, this._xRange.second);
        }
    }

    public Pair<float, float> yRange {
        get {
            return new Pair<float, float>(this._yRange.first, this._yRange.second);
        }
    }

    /// <summary>
    /// Null removes the start point; in either case the lines are rebuilt at once.
    /// </summary>
    public void setStartPoint(Vector2? startPoint) {
        this._startPoint = startPoint;
        this.redraw();
    }

    public void drawComplete() {
        // A range spanning all floats puts every point in range, so the route forms one run. The
        // call is not forced and is skipped if the range is unchanged.
        this.draw(new Pair<float, float>(float.MinValue, float.MaxValue), new Pair<float, float>(float.MinValue, float.MaxValue), false, false);
    }

    public void redraw() {
        this.draw(this.xRange, this.yRange, false, true);
    }

    /// <summary>
    /// Example with useOffset and width 10: the x range (0, 100) becomes (5, 95) for Shortened and
    /// (-5, 105) for Enlongated. Without forceDraw, nothing happens when both applied ranges equal
    /// the stored ones.
    /// </summary>
    public void draw(Pair<float, float> xRange, Pair<float, float> yRange, bool useOffset = true, bool forceDraw = false) {
        Pair<float, float> xRangeApplied = xRange, yRangeApplied = yRange;

        if(useOffset) {
            float pathWidth = this._drawType == DrawType.Enlongated ? -this._width : this._width;
            xRangeApplied = new Pair<float, float>(xRange.first + pathWidth / 2f, xRange.second - pathWidth / 2f);
            yRangeApplied = new Pair<float, float>(yRange.first + pathWidth / 2f, yRange.second - pathWidth / 2f);
        }

        if(forceDraw || this._xRange != xRangeApplied || this._yRange != yRangeApplied) {
            this._xRange = new Pair<float, float>(xRangeApplied.first, xRangeApplied.second);
            this._yRange = new Pair<float, float>(yRangeApplied.first, yRangeApplied.second);

            this._curRoutePoints = new List<Vector2>();
            bool curPointsAreInRange = false;

            // Old lines are removed before the walk, since processRouetPoint can create new lines
            // partway through it.
            this.destroyVectorLines();

            int intersectionCounter = 0;

            if(this._startPoint != null) {
                this.processRouetPoint(this._startPoint.Value, this._curRoutePoints, ref curPointsAreInRange);
            }

            // The loop stops one short so i + 1 stays valid; the intersection index advances only
            // on a street change, the same rule addStreet uses.
            for(int i = 0; i < this._uiStreets.Count - 1; i++) {
                this._uiStreets[i].draw(this._curRoutePoints, ref curPointsAreInRange);

                if(this._uiStreets[i].getStreet() != this._uiStreets[i + 1].getStreet()) { //Is Intersection
                    this._uiIntersections[intersectionCounter].draw(this._curRoutePoints, ref curPointsAreInRange);
                    intersectionCounter++;
                }
            }

            // The last street, or the only one, is drawn after the loop, with no intersection
            // after it.
            if(this._uiStreets.Count > 0) {
                this._uiStreets[this._uiStreets.Count - 1].draw(this._curRoutePoints, ref curPointsAreInRange);
            }

            // Closes the final run; a run of a single point makes no line.
            if(this._curRoutePoints.Count > 1) {
                this.createLinesFromPoints(this._curRoutePoints);
            }
        }
    }

    /// <summary>
    /// The highlight line is created first and is wider by the addition, for example 10 + 4 = 14.
    /// List counts keep the line names distinct.
    /// </summary>
    public void createLinesFromPoints(List<Vector2> routePoints) {
        if(this._highlighted) {
            this._highlightLines.Add(this.createLine(this.getLineName() + "-highlighted" + this._highlightLines.Count, routePoints, this._width + this._highlightWidthAddition, Color.white));
        }

        this._routeLines.Add(this.createLine(this.getLineName() + this._routeLines.Count, routePoints, this._width, this._color));
    }

    private VectorLine createLine(string name, List<Vector2> routePoints, float width, Color color) {
        VectorLine result = new VectorLine(name, routePoints, null, width, LineType.Discrete, Joins.Weld);
        
        if(color != Color.white) {
            result.SetColor(color);
        }
                
        result.Draw();

        result.rectTransform.SetParent(this._parentPanel, false);

        return result;
    }

    /// <summary>
    /// Gives "Route-" with the first street name and, when there are several pieces, "-" and the
    /// last street name; with no pieces it gives "Route-Empty".
    /// </summary>
    private string getLineName() {
        string result = "Route-";

        if(this._uiStreets.Count > 0) {
            result += this._uiStreets[0].getStreet().name;

            if(this._uiStreets.Count > 1) {
                result += "-" + this._uiStreets[this._uiStreets.Count - 1].getStreet().name;
            }
        } else {
            result += "Empty";
        }

        return result;
    }

    /// <summary>
    /// Clears all pieces, so addStreet must fill the route again before another draw shows
    /// anything; notify false skips the registered callbacks.
    /// </summary>
    public void destroy(bool notify = true) {
        this.destroyVectorLines();

        this._uiStreets.Clear();
        this._uiIntersections.Clear();

        if(notify && this._onDestroy != null) {
            this._onDestroy(this);
        }
    }

    private void destroyVectorLines() {
        // Lines are removed from the end so the list never shifts; Destroy takes each line by ref.
        while(this._routeLines.Count > 0) {
            int lastIndex = this._routeLines.Count - 1;
            VectorLine lastLine = this._routeLines[lastIndex];

            VectorLine.Destroy(ref lastLine);

            this._routeLines.RemoveAt(lastIndex);
        }

        while(this._highlightLines.Count > 0) {
            int lastIndex = this._highlightLines.Count - 1;
            VectorLine lastLine = this._highlightLines[lastIndex];

            VectorLine.Destroy(ref lastLine);

            this._highlightLines.RemoveAt(lastIndex);
        }
    }

    public void registerOnDestroy(Action<UIRoute> del) {
        this._onDestroy += del;
    }

    public void unregisterOnDestroy(Action<UIRoute> del) {
        this._onDestroy -= del;
    }

    public bool hasBeenClicked(Vector2 clickPos) {
        // Only route lines are hit-tested, not highlight lines. An exception from one line is
        // logged and the remaining lines are still tested.
        foreach(VectorLine line in this._routeLines) {
            try {
                //Method found in the source code of the VectorLine unity plugin:
                if(line.Selected(clickPos)) {
                    return true;
                }
            } catch(Exception ex) {
                //The Selected method sometimes throws an exception inside the plugin.
                //Log it, but don't throw it, as it's kinda wanted behaviour by a rare bug
                Debug.LogError(string.Format(
                    "An exception occured while trying to select a route. " +
                    "This might be the vectrocity bug! " +
                    "Exception: {0}, StackTrace: {1}",
                    ex.Message, ex.StackTrace
                ));
            }
        }
        
        return false;
    }

    public Vector2? getRoutePoint(int index) {
        Vector2? result = null;

        // Null before any draw, or when the index is at or past the end of the last run.
        if(this._curRoutePoints != null && this._curRoutePoints.Count > index) {
            result = new Vector2(this._curRoutePoints[index].x, this._curRoutePoints[index].y);
        }

        return result;
    }

    /// <summary>
    /// Example with points in, in, out, in: the first two form a run, the third turns that run into
    /// a line and clears the list, and the fourth starts a new run. The line gets a copy because
    /// the list is cleared and reused.
    /// </summary>
    public void processRouetPoint(Vector2 routePoint, List<Vector2> curRoutePoints, ref bool curPointsAreInRange) {
        if(this.withinRange(routePoint)) {
            curPointsAreInRange = true;
            curRoutePoints.Add(routePoint);
        } else {
            if(curPointsAreInRange) {
                curPointsAreInRange = false;

                if(curRoutePoints.Count > 1) {
                    this.createLinesFromPoints(new List<Vector2>(curRoutePoints));
                }

                curRoutePoints.Clear();
            }
        }
    }

    /// <summary>
    /// The bounds are inclusive and come from the stored applied range, not from the raw arguments
    /// given to draw.
    /// </summary>
    public bool withinRange(Vector2 segment) {
        return
            this.xRange.first <= segment.x && segment.x <= this.xRange.second &&
            this.yRange.first <= segment.y && segment.y <= this.yRange.second;
    }
}
