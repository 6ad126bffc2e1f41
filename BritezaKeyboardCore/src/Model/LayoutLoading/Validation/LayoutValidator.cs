/*
 * Checks every group in every view of a layout, including subgroups, and throws XmlException at
 * the first problem found. A problem is either a group listing the same key reference twice, or a
 * reference that the containing view cannot resolve to a key element.
 */
using System.Xml;
using Briteza.Keyboard.Core.Model.Entities.Layout;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Views;
using Briteza.Keyboard.Core.Utilities.Extensions;

namespace Briteza.Keyboard.Core.Model.LayoutLoading.Validation
{
	internal class LayoutValidator : ILayoutValidator
	{
		public void Validate(ILayout layout)
		{
			ValidateGroups(layout);
		}

		internal static void ValidateGroups(ILayout layout)
		{
			foreach (var view in layout.Views)
			{
				foreach (var group in view.Groups)
				{
					ValidateGroup(group, view);
				}
			}
		}

		internal static void ValidateGroup(IGroup<string> group, ILayoutView view)
		{
			if (group == null)
			{
				return;
			}

			if (!group.Keys.AllItemsAreUnique())
			{
				throw new XmlException($"Group named '{group.Name}' has duplicate key reference!");
			}

			foreach (var groupKeyRef in group.Keys)
			{
				if (view.GetKeyElement<IKey>(groupKeyRef.Key) == null)
				{
					throw new XmlException($"Group named '{group.Name}' has a key reference to key '{groupKeyRef.Key}', which does not exist in the view '{view.Id}'!");
				}
			}

			// Subgroups are checked against the same view as their parent, so nested references
			// must also resolve within that view.
			foreach (var child in group.Subgroups)
			{
				ValidateGroup(child, view);
			}
		}
	}
}
