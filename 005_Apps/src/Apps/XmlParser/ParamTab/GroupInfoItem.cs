/*
 * Named group of items from the group XML, which GroupsRoot indexes by name and GroupLinkItem
 * clones into place; the IName setter ignores assignments.
 */
using Dorderix.Xml;
using System.Collections.ObjectModel;
using Apps.Data;

namespace Apps.XmlParser.ParamTab
{
	public class GroupInfoItem : BaseNode, IName
	{
		[XmlMark(true)]
		public string Name;

		public ObservableCollection<object> Items;

        string IName.Name
        {
            get
            {
                return Name;
            }
            set
            {
            }
        }
    }
}
