namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public enum ModifierType
    {
        /// <summary>
        /// Crosshairs (draggable reference lines) in chart area
        /// </summary>
        CrosshairsCursor,
        /// <summary>
        /// Rubber Band Zoom
        /// </summary>
        RubberBandZoom,
        /// <summary>
        /// Unmanage mode: The initial state
        /// </summary>
        Null,
        /// <summary>
        /// Zoom and Pan mode
        /// </summary>
        ZoomPan,
        /// <summary>
        /// Data marker which follows the cursor across monitored trace
        /// </summary>
        Rollover
    }
}
