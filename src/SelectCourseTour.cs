using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Attached to courseSelect_panel, there should only be 1 instance.
// This script keeps track of Tours and CourseItems.

public class SelectCourseTour : MonoBehaviour
{
    [HideInInspector] private int tourIndex = 0; //The current tour we are in currently.
    public List<GameObject> tourPanels = new List<GameObject>(); // List of all tour panels
    public Text titleText; // Tour Panel Text
    public GameObject unlockIAPPanel;
    // Start is called before the first frame update
    void Start()
    {
       
    }
    //Constantly update
    void Update()
    {
        
    }



    // Called when DPG menu button is pressed.
    public void setupCourseSelect(int tourIndex)
    {
        // GetSelectedCourse reads this tour's panel, so it is the one shown.
        this.tourIndex = tourIndex;
        for (int i = 0; i < tourPanels.Count; i++)
        {
            tourPanels[i].SetActive(i == tourIndex);
        }
    }

    public CourseItem GetSelectedCourse(int index)
    {
        // Uses the stored tourIndex, not a parameter; index follows child hierarchy order and
        // throws if out of range.
        return tourPanels[tourIndex].GetComponentsInChildren<CourseItem>()[index];
    }


    public void OnUnlockClick(int tourId)
    {
        // Without a panel assigned, nothing is bought, so purchase never starts invisibly.
        if (Extensions.IsNullOrEmpty(unlockIAPPanel))
        {
            return;
        }
        // The store controller may not exist yet; skipping avoids a null dereference.
        if (IAPController.Instance == null)
        {
            return;
        }
        IAPController.Instance.BuyTourUnlock(tourId);
        // Panel hides right after the request, before the purchase result arrives.
        unlockIAPPanel.SetActive(false);
    }
    public void CloseUnlockIAPPanel()
    {
        if (Extensions.IsNullOrEmpty(unlockIAPPanel))
            return;
        unlockIAPPanel.SetActive(false);
    }

   
}
