using UnityEngine;

/// <summary>
/// One tour card in the carousel; tourNumber is 1-based.
/// </summary>
public class TourItem : MonoBehaviour
{
    public GameObject selectionPanel;
    public bool forceLocked;
    public int tourNumber = 1;
    // Use this for initialization
    void Start()
    {
        selectionPanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetSelectionActive(bool isActive)
    {
        // Calls SetActive only when the state actually changes.
        if (isActive != selectionPanel.activeInHierarchy)
        {
            selectionPanel.SetActive(isActive);
        }
    }
}
