/*
 * Fills a map marker tooltip's title and description according to the marker type. A race takes
 * both from its race instance, an event from its event entry, and fishing uses fixed text. Data
 * that is not a MapMarker, and any other marker type, leaves the previous text in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventTooltipRenderer : TooltipRenderer
{
    [SerializeField]
    protected Text title;
    [SerializeField]
    protected Text description;

    public override void Render(object data)
    {
        MapMarker marker = data as MapMarker;
        if (marker != null)
        {
            // Only the instance matching the marker type is read, so other instance fields on the
            // marker may be null.
            switch (marker.type)
            {
                case MapMarkerType.RACE:
                    title.text = marker.raceInstance.title;
                    description.text = marker.raceInstance.description;
                    break;
                case MapMarkerType.EVENT:
                    title.text = marker.eventInstance.eventEntry.title;
                    description.text = marker.eventInstance.eventEntry.description;
                    break;
                case MapMarkerType.FISHING:
                    title.text = "Fishing!";
                    description.text = "Take a break from the racing scene and do some fishing! Who knows what you'll find? Maybe even true love!";
                    break;
                default:
                    break;
            }
        }
    }
}
