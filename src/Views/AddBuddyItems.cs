/*
 * Scrolling list whose rows are AddBuddyItem models, with no behaviour of its own.
 */
using Core;

namespace Views
{
  public class AddBuddyItems : CustomVerticalList<AddBuddyItem> {}
}
