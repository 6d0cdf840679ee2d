/*
 * One switch returns true for each listed TextureFormat, and any format not named falls through to
 * false.
 */
using UnityEngine;

/// <summary>
/// Tells from a texture's format whether its pixels carry an alpha channel.
/// </summary>
public class TextureHelper
{
	public bool CheckHasAlphaByFormat(TextureFormat format)
	{
		switch (format)
		{
			case TextureFormat.Alpha8:
			case TextureFormat.ARGB4444:
			case TextureFormat.RGBA32:
			case TextureFormat.ARGB32:
			case TextureFormat.DXT5:
			case TextureFormat.RGBA4444:
			case TextureFormat.BGRA32:
			case TextureFormat.RGBAHalf:
			case TextureFormat.RGBAFloat:
			case TextureFormat.DXT5Crunched:
			case TextureFormat.PVRTC_RGBA2:
			case TextureFormat.PVRTC_RGBA4:
			// ETC2_RGBA1 counts as having alpha even though its alpha is a single on/off bit.
			case TextureFormat.ETC2_RGBA1:
			case TextureFormat.ETC2_RGBA8:
			case TextureFormat.ETC2_RGBA8Crunched:
				return true;
			// RGB-only formats such as RGB24, DXT1 and ETC_RGB4 end up here and report no alpha.
			default:
				return false;
		}
	}
}
