/*
 * Counts busy requests: true adds one, false subtracts one (never below zero); the bar stays
 * indeterminate while any remain.
 */
namespace BingleMaps.Controls
{
	public class PerformanceProgressBar : Microsoft.Phone.Controls.PerformanceProgressBar
	{
		private uint _busyCount;

		public new bool IsIndeterminate
		{
			get { return base.IsIndeterminate; }
			set
			{
				_busyCount = value ? _busyCount + 1 : _busyCount > 0 ? _busyCount - 1 : 0;
				base.IsIndeterminate = _busyCount > 0;
			}
		}
	}
}
