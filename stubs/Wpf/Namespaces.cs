// Stand-in for namespaces of SciChart (Abt.Controls.SciChart.*), WPFToolkit.Extended.Utilities and
// System.Windows.Interactivity that 002's files import without using any type from them: each
// namespace is declared here with an internal marker only, so those using directives resolve.
namespace Abt.Controls.SciChart.Model.ChartSeries { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Model.DataSeries { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.PointMarkers { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Visuals.Annotations { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Visuals.Axes { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Visuals.Axes.LabelProviders { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Visuals.Numerics { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Visuals.PointMarkers { internal static class NamespaceMarker { } }
namespace Abt.Controls.SciChart.Visuals.RenderableSeries { internal static class NamespaceMarker { } }
namespace WPFToolkit.Extended.Utilities { internal static class NamespaceMarker { } }
namespace System.Windows.Interactivity { internal static class NamespaceMarker { } }
