using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates {

	/// <summary>
	/// Content type that represents the configuration data for a menu screen.
	/// Note that this class lives in the layer shared between the game and the tools because it is referenced by the screen resource that is
	/// referenced by the game.
	/// </summary>
	public sealed class ScreenTemplate {
		/// <summary>
		/// Identifies the possible values of the <see cref="IScreenItemTemplate.Type"/> property.
		/// </summary>
		public enum ScreenItemTemplateType {

			/// <summary>
			/// A <see cref="ScreenTemplate.CommandTemplate"/> instance.
			/// </summary>
			Command,

			/// <summary>
			/// A <see cref="ScreenTemplate.NumericTemplate"/> instance.
			/// </summary>
			Numeric,

			/// <summary>
			/// A <see cref="ScreenTemplate.ScrollableListTemplate"/> instance.
			/// </summary>
			ScrollableList,

			/// <summary>
			/// A <see cref="ScreenTemplate.CommandListTemplate"/> instance.
			/// </summary>
			CommandList,

			/// <summary>
			/// A <see cref="ScreenTemplate.BreakTemplate"/> instance.
			/// </summary>
			Break
		}

		/// <summary>
		/// Represents the common properties that all screen items have.
		/// </summary>
		public interface IScreenItemTemplate {

			/// <summary>
			/// Determines the actual .NET type of this <see cref="IScreenItemTemplate"/> implementing class and hence the type of renderable
			/// that should be used for this screen item.
			/// </summary>
			ScreenItemTemplateType Type {
				// Each concrete class returns one fixed value, so Type always identifies the
				// concrete class.
				get;
			}

			/// <summary>
			/// Determines if the screen item is the one that gets the focus when the screen is first shown.
			/// </summary>
			bool IsDefaultScreenItem {
				get;
			}

			/// <summary>
			/// Identifies the screen item.
			/// </summary>
			int Id {
				get;
			}
		}

		/// <summary>
		/// An abstract base class for the <see cref="IScreenItemTemplate"/>-implementing classes.
		/// </summary>
		public abstract class AbstractScreenItemTemplate: IScreenItemTemplate {

			/// <summary>
			/// Identifies the screen item.
			/// </summary>
			public int Id;

			/// <summary>
			/// The private field is stored under the element name IsDefaultScreenItem, so renaming
			/// the field does not break content. When omitted, it is false.
			/// </summary>
			[ContentSerializer(ElementName = "IsDefaultScreenItem", Optional = true)]
			private bool _isDefaultScreenItem;

			
			
			/// <summary>
			/// Determines if the screen item is the one that gets the focus when the screen is first shown.
			/// </summary>
			public bool IsDefaultScreenItem {
				// There is no setter, so the value comes only from the serialised private field.
				get { return _isDefaultScreenItem; }
			}

			/// <summary>
			/// A renderable that represents the state of the screen item when it is not focused.
			/// </summary>
			public IRenderableTemplate NotFocused;

			/// <summary>
			/// A renderable that represents the state of the screen item when it is focused.
			/// </summary>
			public IRenderableTemplate Focused;

			/// <summary>
			/// Abstract, so every concrete item must report its own fixed kind.
			/// </summary>
			public abstract ScreenItemTemplateType Type {
				get;
			}

			/// <summary>
			/// Id is a public field, and this explicit property exposes it through the interface.
			/// </summary>
			int IScreenItemTemplate.Id {
				get { return Id; }
			}
		}

		/// <summary>
		/// Represents a specific case of <see cref="IScreenItemTemplate"/> that is a single menu item, like the Start command, the Back command, etc.
		/// </summary>
		public sealed class CommandTemplate: AbstractScreenItemTemplate {
			public override ScreenItemTemplateType Type {
				get { return ScreenItemTemplateType.Command; }
			}
		}

		/// <summary>
		/// Represents a specific case of <see cref="IScreenItemTemplate"/> that has a sequence of digits, like a time limit or the maximum
		/// number of players a game will support.
		/// </summary>
		public sealed class NumericTemplate: AbstractScreenItemTemplate {
			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] Digits;
			
			/// <summary>
			/// The minimum, maximum and default are never checked against each other here, so a
			/// DefaultValue outside the range loads unchanged.
			/// </summary>
			public int MinimumValue;
			
			public int MaximumValue;
			
			public int DefaultValue;

			public Vector2 FirstDigitOffset;

			public Vector2 SuccessiveDigitOffsetAfterOne;

			public Vector2 SuccessiveDigitOffsetAfterOther;

			public override ScreenItemTemplateType Type {
				get { return ScreenItemTemplateType.Numeric; }
			}
		}
		

		/// <summary>
		/// An abstract base class for the <see cref="IScreenItemTemplate"/>-implementing classes that have a list of items.
		/// </summary>
		public abstract class AbstractListTemplate: AbstractScreenItemTemplate {

			/// <summary>
			/// A struct, so ListItems stores values: editing an element must go through the array
			/// index, because a copy does not write back.
			/// </summary>
			public struct ListItemTemplate {

				/// <summary>
				/// These Ids are separate from the screen item Id, and this type does not check
				/// them for uniqueness.
				/// </summary>
				public int Id;

				public IRenderableTemplate Renderable;
			}

			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public ListItemTemplate[] ListItems;

			public Vector2 ListItemsOffset;
		}

		/// <summary>
		/// Represents a specific case of <see cref="IScreenItemTemplate"/> that has a vertically or horizontally scrollable list of items, like maps, weapons, etc.
		/// </summary>
		public sealed class ScrollableListTemplate: AbstractListTemplate {
			public override ScreenItemTemplateType Type {
				get { return ScreenItemTemplateType.ScrollableList; }
			}
		}

		/// <summary>
		/// Represents a specific case of <see cref="IScreenItemTemplate"/> that has a list of commands, shown one above the other in a vertical list.
		/// </summary>
		public sealed class CommandListTemplate: AbstractListTemplate {
			public override ScreenItemTemplateType Type {
				get { return ScreenItemTemplateType.CommandList; }
			}
		}
		

		/// <summary>
		/// Represents a specific case of <see cref="IScreenItemTemplate"/> that isn't a renderable, just a blank space between two successive screen items.
		/// </summary>
		public sealed class BreakTemplate: IScreenItemTemplate {
			/// <summary>
			/// A break implements the interface directly, so it has no Focused or NotFocused
			/// renderables and no Id field.
			/// </summary>
			public Vector2 Offset;

			ScreenItemTemplateType IScreenItemTemplate.Type {
				get { return ScreenItemTemplateType.Break; }
			}

			bool IScreenItemTemplate.IsDefaultScreenItem {
				// Always false, so focus never starts on a break.
				get { return false; }
			}

			int IScreenItemTemplate.Id {
				// Every break returns -1, so this Id cannot single out one break among several.
				get { return -1; }
			}
		}


		/// <summary>
		/// All four sounds are optional and stay null when omitted.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
		public struct SoundEffectsParameters {

			[ContentSerializer(Optional = true)]
			public SoundEffectTemplate NavigatePreviousItem;

			[ContentSerializer(Optional = true)]
			public SoundEffectTemplate NavigateNextItem;

			[ContentSerializer(Optional = true)]
			public SoundEffectTemplate ScreenCancelled;

			[ContentSerializer(Optional = true)]
			public SoundEffectTemplate CommandIssued;
		}

		/// <summary>
		/// When omitted, the colour is mid grey at full alpha: (0.5, 0.5, 0.5, 1).
		/// </summary>
		[ContentSerializer(Optional = true)]
		public Vector4 DisabledScreenItemColor = new Vector4(new Vector3(0.5f), 1f);

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IRenderableTemplate[] Backgrounds;

		public Vector2 ScreenItemsStartPosition;

		public Vector2 SuccessiveScreenItemOffset;

		/// <summary>
		/// Entries are typed as the interface, so this array can mix every item kind, breaks
		/// included.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IScreenItemTemplate[] ScreenItems;

		public SoundEffectsParameters SoundEffects;
	}
}
