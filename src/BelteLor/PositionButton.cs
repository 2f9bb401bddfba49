/*
 * Button subclass that only passes its constructors through; the attribute-set one serves layout
 * inflation.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace BelteLor
{
	public class PositionButton : Button
	{
		public PositionButton(Context context) : base(context)
		{
		}
		
		public PositionButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
