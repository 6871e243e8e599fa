/*
 * A form that hosts a picture tracker and raises an event when tracking stops.
 */
using System;

namespace Alletor.Crystal.Controls
{
    public interface ITrackerForm
    {
        CrystalPictureTracker Tracker { get; }
        event EventHandler StopPictureTracking;
    }
}
