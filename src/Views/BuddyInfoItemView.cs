/*
 * Draws one row of the buddy info list from the model the list hands it by index. For the player's
 * own row it disables the button and shows the "you" marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
  public class BuddyInfoItemView : MonoBehaviour
  {
    [SerializeField]
    BuddyInfoItems items;

    [SerializeField]
    Text label;

    [SerializeField]
    Text info;

    [SerializeField]
    GameObject you;

    [SerializeField]
    Button button;

    BuddyInfoItem model;

    /// <summary>
    /// Initialize alone does not store the model. Only ScrollCellIndex sets it, so PlayFabId and
    /// Model need a prior ScrollCellIndex call.
    /// </summary>
    public void Initialize(BuddyInfoItem model)
    {
      label.text = model.Label;
      info.text = model.Info;
      button.interactable = !model.IsMe;
      you.SetActive(model.IsMe);
    }

    void ScrollCellIndex(int index)
    {
      model = items.DataFor(index);
      Initialize(model);
    }

    public string PlayFabId
    {
      get
      {
        return model.PlayFabId;
      }
    }

    public string Username
    {
      get
      {
        // Reads the displayed label, which matches the model's Label after Initialize.
        return label.text;
      }
    }

    public BuddyInfoItem Model
    {
      get
      {
        return model;
      }
    }
  }
}
