/*
 * Templated list row for a user pin that exposes title, description, color tag and checked state
 * as bindable properties, and re-raises the template's Go and Edit button clicks as its own events
 * with itself as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace BingleMaps.Controls
{
	public class UserPinListItem : Control
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( string ), typeof( UserPinListItem ), null );
		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register( "Description", typeof( string ), typeof( UserPinListItem ), null );
		/// <summary>
		/// The default brush is read from the application resources once, when the type's static
		/// fields are initialized, so every item shares it unless ColorTag is set.
		/// </summary>
		public static readonly DependencyProperty ColorTagProperty = DependencyProperty.Register( "ColorTag", typeof( Brush ), typeof( UserPinListItem ), new PropertyMetadata( Application.Current.Resources["PhoneAccentBrush"] ) );
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register( "IsChecked", typeof( bool ), typeof( UserPinListItem ), new PropertyMetadata( false ) );

		public event RoutedEventHandler Go;
		public event RoutedEventHandler Edit;

		public UserPinListItem()
		{
			this.DefaultStyleKey = typeof( UserPinListItem );
		}

		/// <summary>
		/// The template must supply GoButton and EditButton as ButtonBase instances; a missing part
		/// or one of another type throws here.
		/// </summary>
		public override void OnApplyTemplate()
		{
			( (ButtonBase) this.GetTemplateChild( "GoButton" ) ).Click += ( s, e ) => { if ( Go != null ) Go( this, e ); };
			( (ButtonBase) this.GetTemplateChild( "EditButton" ) ).Click += ( s, e ) => { if ( Edit != null ) Edit( this, e ); };
		}

		public string Title
		{
			get { return (string) GetValue( TitleProperty ); }
			set { SetValue( TitleProperty, value ); }
		}

		public string Description
		{
			get { return (string) GetValue( DescriptionProperty ); }
			set { SetValue( DescriptionProperty, value ); }
		}

		public Brush ColorTag
		{
			get { return (Brush) GetValue( ColorTagProperty ); }
			set { SetValue( ColorTagProperty, value ); }
		}

		public bool IsChecked
		{
			get { return (bool) GetValue( IsCheckedProperty ); }
			set { SetValue( IsCheckedProperty, value ); }
		}
	}
}
