using System.Windows.Controls;

namespace BingleMaps.Controls.Icons
{
	/// <summary>
	/// Represents the base icon control; each icon points DefaultStyleKey at its own type.
	/// </summary>
	public abstract class IconBase : Control
	{
	}
}
