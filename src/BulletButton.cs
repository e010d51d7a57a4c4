using UnityEngine;
using UnityEngine.UI;

public class BulletButton : MonoBehaviour
{
    private BulletData _bulletData;

    public GameObject selectButton;

    public GameObject infoButton;

    public GameObject locked;

    public Text titleText;

    public Text CountText;

    public Sprite selectedItemButton;

    public Sprite selectedItemNotButton;

    /// <summary>
    /// Configures the bullet button prefab with the assigned bulletData
    /// </summary>
    public void setBulletData(BulletData data)
    {
        _bulletData = data;

        // Access the images
        Image selectButtonImage = getChildByNameOfType<Image>(selectButton.transform, "MeatImage");
        // Both parents need a direct child named "MeatImage". If it is missing, the lookup
        // dereferences null and throws.
        Image lockedImage = getChildByNameOfType<Image>(locked.transform, "MeatImage");

        // Set the meat image textures
        selectButtonImage.sprite = _bulletData.Image;
        lockedImage.sprite = _bulletData.ImageDisabled;

        // Deactive Buttons
        selectButton.SetActive(false);
        // Both are hidden first so that exactly one of them ends up active.
        locked.SetActive(false);

        // This check also refreshes Count, which FixedUpdate displays.
        if (_bulletData.isUnlocked)
        {
            // CurrentBullet is read as a 1-based index into bulletPrefabs, so a value of 0 would
            // be out of range.
            if (GameController.Instance.bulletPrefabs[GameController.Instance.CurrentBullet - 1].ID == _bulletData.ID)
            {
                selectButton.GetComponent<Image>().sprite = selectedItemButton;
            }
            else
            {
                selectButton.GetComponent<Image>().sprite = selectedItemNotButton;
            }
            selectButton.SetActive(true);
            titleText.color = Color.white;
        }
        else
        {
            locked.SetActive(true);
            titleText.color = Color.gray;
        }

        titleText.text = _bulletData.Title;
    }

    public BulletData getBulletData()
    {
        return _bulletData;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Nothing is displayed until setBulletData has run.
        if (_bulletData == null)
            return;

        if (_bulletData.overrideUnlocked)
        {
            CountText.text = string.Empty;
            // CountText's parent must carry its own Text, used for the "x" prefix.
            CountText.transform.parent.GetComponent<Text>().text = string.Empty;
        }
        else
        {
            CountText.transform.parent.GetComponent<Text>().text = "x";
            // Counts above 99 are shown as "99+".
            CountText.text = _bulletData.Count > 99 ? "99+" : _bulletData.Count.ToString();
        }
    }

    /// <summary>
    /// Returns the gameobject's comonent based on the assigned name and component type.
    /// Look up its children or grandchildren for the named string of desired object
    /// </summary>
    private T getChildByNameOfType<T>(Transform parent, string name) where T : class
    {
        GameObject namedChild = null;
        // Only direct children are searched, and the first name match wins.
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                namedChild = child.gameObject;
                break;
            }
        }

        // Asking for GameObject returns the child itself; any other type is fetched as a component
        // of it.
        return typeof(T) == typeof(GameObject) ? namedChild as T : namedChild.GetComponent<T>();
    }
}
