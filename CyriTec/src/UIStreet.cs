using UnityEngine;
using Vectrosity;

using System.Collections.Generic;

public class UIStreet : UIBasicRouteLine  {

    private const float MAX_STREET_LENGTH_OFFSET = 0.01f; //Offset to make sure, streets can drawn correct, as a too big start dist will result in a segment, which ends at the same points as the end of the segment prior, resulting in a double point in the resulting list and a NullPointerException
    
    private readonly Street street;
    private readonly float forwardFactor;

    private float startDistance;
    private float endDistance;

    private float segmentLength;

    public UIStreet(UIRoute route, Street street, float forwardFactor, float segmentLength, float startDistance, float endDistance) : base(route) {
        this.street = street;
        this.forwardFactor = forwardFactor;

        // A negative endDistance means up to the end of the street.
        float bound = street.getLength() - MAX_STREET_LENGTH_OFFSET;

        this.startDistance = Mathf.Clamp(startDistance, 0f, bound);
        this.endDistance   =(endDistance >= 0) ? Mathf.Clamp(endDistance, 0f, bound) : bound;

        this.segmentLength = segmentLength;
    }

    public float getDirection() {
        return this.forwardFactor;
    }

    public Street getStreet() {
        return this.street;
    }

    private Vector2 getSegment(float distance) {
        Vector3 pos = this.street.samplePosition(distance);
        return new Vector2(pos.x, pos.z);
    }

    public override void draw(List<Vector2> curRouetPoints, ref bool curPointsAreInRange) {
        // A hidden street adds no points, so the surrounding points stay in the same run and are
        // joined directly.
        if(!this.isVisible()) {
            return;
        }

        // Samples every segmentLength from start toward end, in either direction. Start 0, end 25,
        // segment 10 gives 0, 10, 20, then 25. With count 0 only the start point is added.
        int count = Mathf.FloorToInt(Mathf.Abs(this.endDistance - this.startDistance) / this.segmentLength);
        float factor = (this.endDistance - this.startDistance < 0) ? -1f : 1f;

        for(int i = 0; i <= count; i++) {
            float distance = this.startDistance + (i * this.segmentLength * factor);
            Vector2 segment = this.getSegment(distance);

            this.route.processRouetPoint(segment, curRouetPoints, ref curPointsAreInRange);
        }

        if(count > 0 && !Mathf.Approximately(this.startDistance + (count * this.segmentLength * factor), this.endDistance)) {
            Vector2 segment = this.getSegment(this.endDistance);
            this.route.processRouetPoint(segment, curRouetPoints, ref curPointsAreInRange);
        }
    }

    protected override string getLineName() {
        return this.street.name;
    }
}
