/*
 * Holds help content as a main topic plus a lookup of topics by id. Each topic carries its text,
 * icon and groups of string links that can be ordered. setMainTopic must run before addTopic or
 * findTopic, because it creates the lookup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MeldeMex 
{
	public class HelpData
	{
		private Dictionary<string, HelpTopic> mTopics;
		private HelpTopic mMainTopic;

		//--------------------------------------------------------------------------
		public HelpData() {}

		//--------------------------------------------------------------------------
		public void setMainTopic(HelpTopic helpTopic)
		{
			mMainTopic = helpTopic;
			// Replacing the dictionary drops every topic added earlier; addTopic and findTopic
			// fail on the null dictionary until this has run.
			mTopics = new Dictionary<string, HelpTopic>();
		}

		//--------------------------------------------------------------------------
		public void addTopic(HelpTopic helpTopic)
		{
			// Dictionary.Add throws on a null or duplicate id.
			mTopics.Add(helpTopic.getId(), helpTopic);
		}

		//--------------------------------------------------------------------------
		public HelpTopic findTopic(string id)
		{
			HelpTopic topic;
			// A null id and an unknown id both give null rather than throwing.
			if(id != null && mTopics.TryGetValue(id, out topic))
			{
				return topic;
			}
			return null;
		}

		//--------------------------------------------------------------------------
		public HelpTopic getMainTopic()
		{
			return mMainTopic;
		}
	}

	public class HelpLinkGroup
	{
		private string mId;
		private int mOrder;
		private List<string> mLinks;

		public HelpLinkGroup(string id, int order = 0)
		{
			mId = id;
			mLinks = new List<string>();
			mOrder = order;
		}

		public void addLink(string id)
		{
			mLinks.Add(id);
		}

		public int getLinkCount()
		{
			return mLinks.Count;
		}

		public string getLink(int i)
		{
			return mLinks[i];
		}

		public static int compare(HelpLinkGroup a, HelpLinkGroup b)
		{
			// Sorts ascending by order and fits the Comparison signature used by List.Sort; for
			// example, orders 2 and 5 give -3, so the first group comes earlier.
			return a.mOrder-b.mOrder;
		}

		public string getId()
		{
			return mId;
		}

		public string getName()
		{
			// An empty id gives an empty name without calling StringList.get.
			return mId.Length>0?StringList.get(mId):string.Empty;
		}
	}

	public class HelpTopic
	{
		public const int DefaultLinkColumns = 5;

		private string mId;
		private string mTitle;
		private string mDescription;
		private string mContext;
		private Texture2D mIcon;
		private List<HelpLinkGroup> mLinkGroups;

		public HelpTopic(string id, string title, string description, string context, Texture2D icon, HelpFlags flags = HelpFlags.ExtraSpacing)
		{
			mId = id;
			mTitle = title;
			// With ExtraSpacing, the default, each newline is doubled, so "a\nb" becomes "a\n\nb".
			// Description must not be null here; a null context stays null.
			if((flags & HelpFlags.ExtraSpacing) != 0)
			{
				mDescription = description.Replace("\n", "\n\n");
				if(context != null)
				{
					mContext = context.Replace("\n", "\n\n");
				}
			}
			else
			{
				mDescription = description;
				mContext = context;
			}

			mIcon = icon;
			mLinkGroups = new List<HelpLinkGroup>();
		}

		public void addLinkGroup(HelpLinkGroup linkGroup)
		{
			mLinkGroups.Add(linkGroup);
		}

		public int getLinkGroupCount()
		{
			return mLinkGroups.Count;
		}

		public HelpLinkGroup getLinkGroup(int i)
		{
			return mLinkGroups[i];
		}

		public string getId()
		{
			return mId;
		}

		public string getTitle()
		{
			return mTitle;
		}

		public string getDescription()
		{
			return mDescription;
		}

		public string getContext()
		{
			return mContext;
		}

		public Texture2D getIcon()
		{
			return mIcon;
		}
	}
}
