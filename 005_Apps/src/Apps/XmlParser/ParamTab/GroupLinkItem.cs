/*
 * Placeholder that expands into a shared group when it is added to a list. It removes itself and
 * appends clones of the items of the GroupInfoItem named LinkName, parented to its own parent. Its
 * parameter read and write do nothing and return 0.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using Apps.Data;
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
	public class GroupLinkItem : NameValueItem
	{
		public string LinkName;
		public ObservableCollection<object> Items;

		public override void AfterAddedToArray(System.Collections.IList list)
		{
			if (list == null)
				return;
			base.AfterAddedToArray(list);
			list.Remove(this);
			// An unknown LinkName gives null, so the placeholder is removed and nothing is added.
			GroupInfoItem src = GroupsRoot.GetInstance()[LinkName] as GroupInfoItem;

			if (src is GroupInfoItem)
			{
				GroupInfoItem infoGroupItem1 = (src as GroupInfoItem).Clone<GroupInfoItem>();
				if (infoGroupItem1 != null && infoGroupItem1.Items != null)
				{
					foreach (BaseNode item in infoGroupItem1.Items)
					{
						list.Add(item);
                        item.SetParentNode(GetParentNode());
					}
				}
			}
		}

		public override int GetParamUnit()
		{
			return 0;
		}
		public override int SetParamUnit()
		{
			return 0;
		}
	}
}
