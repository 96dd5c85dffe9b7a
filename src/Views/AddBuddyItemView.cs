/*
 * Draws one row of the add-buddy scrolling list: the user's name plus either an add or a remove
 * button. ScrollCellIndex receives a row index, fetches that row's model from the list and binds
 * it. Binding subscribes OnUpdate to the model's onUpdate, so a later change to IsFriend flips the
 * buttons without rebinding.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Views
{
  public class AddBuddyItemView : MonoBehaviour
  {
    [SerializeField]
    AddBuddyItems list;

    [SerializeField]
    Text usernameLabel;

    [SerializeField]
    GameObject addButton;

    [SerializeField]
    GameObject removeButton;

    AddBuddyItem model;

    public void Initialize(AddBuddyItem model)
    {
      // A reused cell leaves the model it showed before, so only the bound model calls it back.
      if (this.model != null)
      {
        this.model.onUpdate.RemoveListener(OnUpdate);
      }
      this.model = model;
      this.model.onUpdate.AddListener(OnUpdate);

      usernameLabel.text = this.model.Username;
      // Sets the buttons at once for the new model instead of waiting for its next update.
      OnUpdate();
    }

    public void OnUpdate()
    {
      // Exactly one of the two buttons is active, chosen by the model's current IsFriend.
      addButton.SetActive(!model.IsFriend);
      removeButton.SetActive(model.IsFriend);
    }

    void ScrollCellIndex(int index)
    {
      Initialize(list.DataFor(index));
    }

    public AddBuddyItem Model
    {
      get
      {
        return model;
      }
    }
  }
}
