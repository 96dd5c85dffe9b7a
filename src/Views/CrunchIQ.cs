/*
 * Fills the number and range labels from the shared CrunchIQ model each time the screen is
 * enabled, with the range upper-cased.
 */
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
  public class CrunchIQ : PhraseCrunchScreen
  {
    [SerializeField] Text number, range;

    public void OnEnable()
    {
      var model = Singleton<Models.CrunchIQ>.Instance;
      number.text = model.RoundedPoints.ToString();
      range.text = model.Range().ToUpper();
    }
  }
}
