/*
 * Lets the user pick one of eight arrow directions with radio buttons and turns that pick into a
 * 3D vector. A click maps the clicked arrow's Tag to a Direction, which is reversed when
 * PointsInwards is set, and stores it in SelectedDirection. The change callback then does three
 * things in order: it recomputes VectorDirection from RightDirection and UpDirection, re-checks
 * the matching arrow, and raises the bubbling SelectedDirectionChanged event. Setting
 * SelectedDirection from code or a binding runs the same path as a click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BradeLia.Maths.Vectors;

namespace ObroLix.BRADELIA.WPF.Controls
{
	/// <summary>
	/// Interaction logic for ArrowGrid.xaml
	/// </summary>
	public partial class ArrowGrid : UserControl
	{
		#region Dependency Properties

		/// <summary>
		/// This flag is read each time an arrow is mapped. Changing it alone does not re-check the
		/// arrows until SelectedDirection next changes.
		/// </summary>
		public static readonly DependencyProperty PointsInwardsProperty = DependencyProperty.Register(nameof(PointsInwards), typeof(bool), typeof(ArrowGrid), new PropertyMetadata(false));

		/// <summary>
		/// The property binds two-way by default, so a bound source receives each click. The
		/// callback runs only when the value actually changes, so clicking the arrow that is
		/// already selected raises no event.
		/// </summary>
		public static readonly DependencyProperty SelectedDirectionProperty = DependencyProperty.Register(nameof(SelectedDirection), typeof(Direction), typeof(ArrowGrid), new FrameworkPropertyMetadata(Direction.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedDirectionPropertyChangedCallback));

		/// <summary>
		/// These are the axes the arrows map onto. Left and right parts use RightDirection, and up
		/// and down parts use UpDirection. The defaults are unit X and unit Z.
		/// </summary>
		public static readonly DependencyProperty RightDirectionProperty = DependencyProperty.Register(nameof(RightDirection), typeof(Vector3), typeof(ArrowGrid), new PropertyMetadata(Vector3.UnitX));

		public static readonly DependencyProperty UpDirectionProperty = DependencyProperty.Register(nameof(UpDirection), typeof(Vector3), typeof(ArrowGrid), new PropertyMetadata(Vector3.UnitZ));

		/// <summary>
		/// The value stays zero until a direction is picked. Only OnSelectedDirectionChanged writes
		/// it, so it reflects the RightDirection and UpDirection values current at that moment.
		/// </summary>
		public static readonly DependencyProperty VectorDirectionProperty = DependencyProperty.Register(nameof(VectorDirection), typeof(Vector3), typeof(ArrowGrid), new PropertyMetadata(Vector3.Zero));

		/// <summary>
		/// These properties are registered on ArrowGrid itself and hide the inherited Control
		/// properties of the same names. So these defaults (no border, gray, transparent) apply
		/// when the values are read through ArrowGrid.
		/// </summary>
		public static readonly DependencyProperty	BorderThicknessProperty	= DependencyProperty.Register(nameof(BorderThickness),	typeof(Thickness), typeof(ArrowGrid),	new PropertyMetadata(new Thickness(0)));
		public static readonly DependencyProperty	BorderBrushProperty	= DependencyProperty.Register(nameof(BorderBrush),	typeof(Brush), typeof(ArrowGrid),	new PropertyMetadata(Brushes.Gray));
		public static readonly DependencyProperty	BackgroundProperty		= DependencyProperty.Register(nameof(Background),	typeof(Brush), typeof(ArrowGrid),		new PropertyMetadata(Brushes.Transparent));

		public static readonly DependencyProperty	ButtonBorderThicknessProperty	= DependencyProperty.Register(nameof(ButtonBorderThickness),	typeof(Thickness),	typeof(ArrowGrid),	new PropertyMetadata(new Thickness(1)));
		public static readonly DependencyProperty	ButtonBorderBrushProperty		= DependencyProperty.Register(nameof(ButtonBorderBrush),	typeof(Brush),		typeof(ArrowGrid),	new PropertyMetadata(Brushes.Gray));
		public static readonly DependencyProperty	ButtonBackgroundProperty		= DependencyProperty.Register(nameof(ButtonBackground),		typeof(Brush),		typeof(ArrowGrid),	new PropertyMetadata(Brushes.White));

		#endregion
		
		public bool PointsInwards
		{
			get => (bool)GetValue(PointsInwardsProperty);
			set => SetValue(PointsInwardsProperty, value);
		}

		public Direction SelectedDirection
		{
			get => (Direction)GetValue(SelectedDirectionProperty);
			set => SetValue(SelectedDirectionProperty, value);
		}

		/// <summary>
		/// The order matters. VectorDirection is updated first, so handlers of
		/// SelectedDirectionChanged already read the new vector. The arrows are re-checked so that
		/// a value set from code or a binding shows up on the buttons.
		/// </summary>
		private static void SelectedDirectionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var arrowGrid = dependencyObject as ArrowGrid;
			if(arrowGrid == null) return;
			arrowGrid.OnSelectedDirectionChanged();
			arrowGrid.showSelectedDirection();

			arrowGrid.raiseSelectedDirectionChangedEvent((Direction)dependencyPropertyChangedEventArgs.OldValue, (Direction)dependencyPropertyChangedEventArgs.NewValue);
		}

		/// <summary>
		/// This method is virtual, so a subclass can react before the arrows are refreshed and the
		/// event is raised. The default copies the computed vector into the dependency property.
		/// </summary>
		protected virtual void OnSelectedDirectionChanged() => VectorDirection = _vectorDirection;
		
		public Vector3 RightDirection
		{
			get => (Vector3)GetValue(RightDirectionProperty);
			set => SetValue(RightDirectionProperty, value);
		}

		public Vector3 UpDirection
		{
			get => (Vector3)GetValue(UpDirectionProperty);
			set => SetValue(UpDirectionProperty, value);
		}

		/// <summary>
		/// Horizontal parts come from RightDirection and vertical parts from UpDirection, negated
		/// for leftward or downward movement. Each diagonal is the plain sum of both terms and is
		/// not rescaled. None, and any value outside the enum, gives zero.
		/// </summary>
		private Vector3 _vectorDirection
        {
	        get
	        {
				switch (SelectedDirection)
				{
					case Direction.LeftToRight:
						return RightDirection;
					case Direction.TopLeftToBottomRight:
						return RightDirection + UpDirection.Negate();
					case Direction.TopToBottom:
						return UpDirection.Negate();
					case Direction.TopRightToBottomLeft:
						return RightDirection.Negate() + UpDirection.Negate();
					case Direction.RightToLeft:
						return RightDirection.Negate();
					case Direction.BottomRightToTopLeft:
						return RightDirection.Negate() + UpDirection;
					case Direction.BottomToTop:
						return UpDirection;
					case Direction.BottomLeftToTopRight:
						return UpDirection + RightDirection;
					default:
						return Vector3.Zero;
				}
	        }
        }

        /// <summary>
		/// Dependency property depending on SelectedDirection and Right/Up Direction
		/// </summary>
		public Vector3 VectorDirection
		{
			get => (Vector3)GetValue(VectorDirectionProperty);
			set => SetValue(VectorDirectionProperty, value);
		}
		
		public ArrowGrid()
		{
			InitializeComponent();
		}

		/// <summary>
		/// An arrow's Tag names the direction it points to with PointsInwards off; pointing inwards
		/// gives the reverse, four steps on in the clockwise order LeftToRight (1) to
		/// BottomLeftToTopRight (8).
		/// </summary>
		private Direction arrowDirection(FrameworkElement arrow)
		{
			// The Tag must hold a Direction member name, or Enum.Parse throws.
			var direction = (Direction)Enum.Parse(typeof(Direction), (string)arrow.Tag);
			// Example: LeftToRight is 1, and (1 + 3) % 8 + 1 = 5, which is RightToLeft.
			// BottomLeftToTopRight is 8, and (8 + 3) % 8 + 1 = 4, which is TopRightToBottomLeft.
			return PointsInwards ? (Direction)(((int)direction + 3) % 8 + 1) : direction;
		}

		private void arrow_Click(object sender, RoutedEventArgs e)
		{
			// OriginalSource is used rather than sender, so the clicked button is found even when
			// sender is another element on the route. Clicks from anything but a RadioButton are
			// ignored.
			if (e.OriginalSource is RadioButton arrow)
				SelectedDirection = arrowDirection(arrow);
		}

		/// <summary>
		/// Checks the arrow of the selected direction; None checks none.
		/// </summary>
		private void showSelectedDirection()
		{
			// Only RadioButton children of arrowsPanel take part. Each is compared after the
			// PointsInwards mapping, so the checked arrow is the one a click would have produced.
			foreach (var arrow in arrowsPanel.Children.OfType<RadioButton>())
				arrow.IsChecked = arrowDirection(arrow) == SelectedDirection;
		}
		
		public Thickness		BorderThickness			{	get => (Thickness)GetValue(BorderThicknessProperty);		set => SetValue(BorderThicknessProperty, value);		}
		public Brush			BorderBrush				{	get => (Brush)GetValue(BorderBrushProperty);				set => SetValue(BorderBrushProperty, value);			}
		public Brush			Background				{	get => (Brush)GetValue(BackgroundProperty);					set => SetValue(BackgroundProperty, value);				}
		public Thickness		ButtonBorderThickness	{	get => (Thickness)GetValue(ButtonBorderThicknessProperty);	set => SetValue(ButtonBorderThicknessProperty, value);	}
		public Brush			ButtonBorderBrush		{	get => (Brush)GetValue(ButtonBorderBrushProperty);			set => SetValue(ButtonBorderBrushProperty, value);		}
		public Brush			ButtonBackground		{	get => (Brush)GetValue(ButtonBackgroundProperty);			set => SetValue(ButtonBackgroundProperty, value);		}
		
		/// <summary>
		/// arrowDirection's arithmetic relies on None being 0 and the eight directions holding 1 to
		/// 8 in this order, each four places from its reverse. Reordering the members breaks the
		/// inward mapping and the match in showSelectedDirection.
		/// </summary>
		public enum Direction
		{
            [Description("<None>")] None,
			[Description("Top Left")] LeftToRight,
			[Description("Top")] TopLeftToBottomRight,
			[Description("Top Right")] TopToBottom,
			[Description("Left")] TopRightToBottomLeft,
			[Description("Right")] RightToLeft,
			[Description("Bottom Left")] BottomRightToTopLeft,
			[Description("Bottom")] BottomToTop,
			[Description("Bottom Right")] BottomLeftToTopRight,
		}

        #region RoutedEvents

        public class PreviewRulesDeletedEventArgs : RoutedEventArgs
		{
			public IEnumerable<object> RulesToBeDeleted { get; }
			public PreviewRulesDeletedEventArgs(RoutedEvent routedEvent, IEnumerable<object> rulesToBeDeleted) : base(routedEvent)
			{
				RulesToBeDeleted = rulesToBeDeleted;
			}
		}
		
		/// <summary>
		/// The event bubbles, so a parent element can handle the change for any ArrowGrid inside
		/// it. The handler type matches the event accessor below.
		/// </summary>
		public static readonly RoutedEvent SelectedDirectionChangedEvent = EventManager.RegisterRoutedEvent(nameof(SelectedDirectionChanged), RoutingStrategy.Bubble, typeof(System.EventHandler<SelectedDirectionChangedEventArgs>), typeof(ArrowGrid));
		public class SelectedDirectionChangedEventArgs : RoutedEventArgs
		{
			public Direction OldDirection { get; }
			public Direction NewDirection { get; }

			public SelectedDirectionChangedEventArgs(RoutedEvent routedEvent, Direction oldDirection, Direction newDirection) : base(routedEvent)
			{
				OldDirection = oldDirection;
				NewDirection = newDirection;
			}
		}

		public event System.EventHandler<SelectedDirectionChangedEventArgs> SelectedDirectionChanged
		{
			add => AddHandler(SelectedDirectionChangedEvent, value);
			remove => RemoveHandler(SelectedDirectionChangedEvent, value);
		}
		
		/// <summary>
		/// This runs from the property callback after the vector and the arrows are updated.
		/// OldDirection and NewDirection always differ, because the callback fires only on a
		/// change.
		/// </summary>
		private void raiseSelectedDirectionChangedEvent(Direction oldDirection, Direction newDirection)
		{
			var eventArg = new SelectedDirectionChangedEventArgs(SelectedDirectionChangedEvent, oldDirection, newDirection);
			RaiseEvent(eventArg);
		}

		#endregion

	}
}
