using BingleMaps.Extensions;

namespace BingleMaps.Models
{
	/// <summary>
	/// Start, end, travel mode and routing method for a directions request, raising change notices
	/// for binding.
	/// </summary>
	public class DirectionsCriteria : NotifyPropertyChanged
	{
		/// <summary>
		/// The property name for the <see cref="From"/> property.
		/// </summary>
		private const string FromProperty = "From";

		/// <summary>
		/// The property name for the <see cref="To"/> property.
		/// </summary>
		private const string ToProperty = "To";

		/// <summary>
		/// The property name for the <see cref="Mode"/> property.
		/// </summary>
		private const string ModeProperty = "Mode";

		/// <summary>
		/// The property name for the <see cref="Method"/> property.
		/// </summary>
		private const string MethodProperty = "Method";

		/// <summary>
		/// The storage for the <see cref="From"/> property.
		/// </summary>
		private DirectionPoint _from;

		/// <summary>
		/// The storage for the <see cref="To"/> property.
		/// </summary>
		private DirectionPoint _to;

		/// <summary>
		/// The storage for the <see cref="Mode"/> property.
		/// </summary>
		private TravelMode _mode;

		/// <summary>
		/// The storage for the <see cref="Method"/> property.
		/// </summary>
		private RoutingMethod _method;

		public DirectionPoint From
		{
			// Created on first read so callers never get null; this creation raises no change
			// notice.
			get { return _from ?? ( _from = new DirectionPoint() ); }
			set { SetProperty( ref _from, value, FromProperty ); }
		}

		public DirectionPoint To
		{
			// Created on first read, like From, so callers never get null.
			get { return _to ?? ( _to = new DirectionPoint() ); }
			set { SetProperty( ref _to, value, ToProperty ); }
		}

		public TravelMode Mode
		{
			get { return _mode; }
			set { SetProperty( ref _mode, value, ModeProperty ); }
		}

		public RoutingMethod Method
		{
			get { return _method; }
			set { SetProperty( ref _method, value, MethodProperty ); }
		}
	}
}
