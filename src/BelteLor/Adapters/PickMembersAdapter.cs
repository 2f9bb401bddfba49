/*
 * Lists channel members with a toggle each and remembers which are ticked. A dictionary keyed by
 * Member holds one flag per member. GetView shows the flag, the click listener flips it for the
 * row position stored in the button's Tag, and GetSelected collects the ticked members.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using BelteLor.Data.Import;
using BelteLor.Data.Media;

namespace BelteLor.Adapters
{
	public class PickMembersAdapter : BaseAdapter<Member>
	{
		private Context					mContext;
		private List<Member>			mItems;
		private Dictionary<Member, bool>	mDictionary;

		private LayoutInflater			mInflater;

		public PickMembersAdapter(Context context, List<Member> items)
		{
			mContext = context;
			mItems = items;

			// Every member starts unticked. Entries that compare equal make Dictionary.Add throw,
			// so the list must not hold duplicates.
			mDictionary = new Dictionary<Member, bool>();
			
			foreach(Member member in mItems)
			{
				mDictionary.Add(member, false);
			}

			mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
		}

		public override Member this[int position]
		{
			get { return mItems[position]; }
		}

		public override int Count
		{
			get { return mItems.Count; }
		}

		public override long GetItemId (int position)
		{
			return position;
		}
		
		#region Holder

		class ViewHolder : Java.Lang.Object
		{
			public TextView			txtTitle;
			public ToggleButton		btnSelected;
		};
		
		#endregion

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			ViewHolder		holder;

			if (convertView == null)
			{
				convertView = mInflater.Inflate(Resource.Layout.listview_item_import_personnel_basket, parent, false);
				holder = new ViewHolder();
				holder.txtTitle= convertView.FindViewById<TextView>(Resource.Id.txtTitle);
				holder.btnSelected = convertView.FindViewById<ToggleButton>(Resource.Id.btnSelected);
				holder.btnSelected.Focusable = false;
				convertView.SetTag(Resource.Layout.listview_item_import_personnel_basket, holder);
			}
			else
			{
				holder = (ViewHolder)convertView.GetTag(Resource.Layout.listview_item_import_personnel_basket);
			}

			Member	item = mItems[position];

			holder.txtTitle.Text = string.Format("{0} {1}", item.FirstName, item.LastName);

			// Checked is restored from the dictionary on each bind, so a recycled view shows the
			// flag of the member it now displays, not the previous row's flag.
			holder.btnSelected.Checked = mDictionary[item];
			
			holder.btnSelected.Tag = position;
			holder.btnSelected.SetOnClickListener(new SelectButtonClickListener(mItems, mDictionary, this));

			return convertView;
		}
		
		public List<Member> GetSelected()
		{
			List<Member>	members = new List<Member>();
			
			foreach(Member member in mItems)
			{
				// The order of mItems, not the dictionary's order, decides the order of the
				// result.
				if (mDictionary[member])
					members.Add(member);
			}
			
			return members;
		}
		
		private class SelectButtonClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private List<Member>					mItems;
			private Dictionary<Member, bool>		mDictionary;
			
			public SelectButtonClickListener(List<Member> items, Dictionary<Member, bool> dictionary, PickMembersAdapter adapter)
			{
				mItems = items;
				mDictionary = dictionary;
			}
			
			public void OnClick(View v)
			{
				OnBtnSelectedClickedAction((int)v.Tag);
			}
			
			/// <summary>
			/// Only the flag is flipped here. The ToggleButton has already changed its own checked
			/// state on the click, so no refresh is needed to keep the two in step.
			/// </summary>
			private void OnBtnSelectedClickedAction(int position)
			{
				mDictionary[mItems[position]] = !mDictionary[mItems[position]];
			}
		};
	}
}
