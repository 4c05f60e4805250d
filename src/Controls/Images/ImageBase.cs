using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BingleMaps.Controls.Images
{
	/// <summary>
	/// Represents the base image cotrol.
	/// </summary>
	[TemplatePart( Name = PART_Image, Type = typeof( System.Windows.Controls.Image ) )]
	public abstract class ImageBase : Control
	{
		/// <summary>
		/// Identifies the <see cref="ImageSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register( "ImageSource", typeof( ImageSource ), typeof( ImageBase ), null );

		/// <summary>
		/// The image template part name.
		/// </summary>
		private const string PART_Image = "Image";

		/// <summary>
		/// Gets or sets the image source.
		/// </summary>
		public ImageSource ImageSource
		{
			// Template parts bind to this value; the Image part is named by PART_Image.
			get { return (ImageSource) base.GetValue( ImageSourceProperty ); }
			set { base.SetValue( ImageSourceProperty, value ); }
		}
	}
}
