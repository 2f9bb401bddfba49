/*
 * Declares plain enums for media kind, license, document extension, SpcType, sort order and
 * offline or upload state.
 */
using System.Json;
using BelteLor.Utils;
using Newtonsoft.Json;

namespace BelteLor.Data.Media
{
	public enum MediaType
	{
		Video = 0,
		Audio,
		Document, 
		Html,
		Image
	}

	public enum LicenseType
	{
		None = 0,
		BY,
		BY_NC,
		BY_SA,
		BY_ND,
		BY_NC_SA,
		BY_NC_ND,
		Copyright
	}

	public enum FileExtension
	{
		Unknown = 0,
		Doc,
		Docx,
		Epub,
		Pdf,
		Pages
	}

	public enum SpcType
	{
		/// <summary>
		/// No values are given, so document is 0 and each later name is one higher; inserting a
		/// member renumbers every member after it.
		/// </summary>
		document,
		html,
		animoto,
		filmx,
		goanimate,
		iosapp,
		mindmeister,
		mixmoov,
		moviecut,
		normal,
		padlet,
		peopleplotr,
		pixton,
		powtoon,
		prezentit,
		prezi,
		soundation,
		screencast,
		tikitoki,
		thinglink,
		voicethread,
		wix
	}

	public enum MediaSortOrder
	{
		ByName,
		ByAddTime
	}

	public enum MediaState
	{
		Offline = 0,
		OfflinePendingBelteLorUpload,
		OfflinePendingMovieCutUpload,
		UploadedPendingConvert,
		Uploaded
	}

}
