namespace NinjaCrash.Templates.Video
{
	/// <summary>
	/// Types of sampler states available for rendering.
	/// </summary>
	public enum SamplerStateType
	{
		/// <summary>
		/// Clamp repeats the edge texels beyond the 0 to 1 range, while Wrap tiles the texture.
		/// </summary>
		LinearClamp,
		LinearWrap
	}
}
