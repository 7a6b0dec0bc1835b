using Microsoft.Xna.Framework.Content;
using System;

namespace NinjaCrash.Templates.GameEntities
{
	/// <summary>
	/// Defines an interface for game entity templates.
	/// </summary>
	public interface IGameEntityTemplate
	{
		/// <summary>
		/// Gets the System.Type to construct when building this template into a GameEntity.
		/// </summary>
		[ContentSerializerIgnore]
		Type GameEntityType
		{
			// The content serializer ignores this, so implementers supply the type in code.
			get;
		}
	}
}
