using System;

// Where a creature lives: a location and the floors it is met on (99: any floor).
[Serializable]
public class LocationData
{
    public Locations location;
    public int floorMin;
    public int floorMax;

    public LocationData()
    {
    }

    public LocationData(Locations location, int floorMin, int floorMax)
    {
        this.location = location;
        this.floorMin = floorMin;
        this.floorMax = floorMax;
    }
}
