/*
 * Runs the bullet selection screen. On start it fills the child BulletButtons with
 * GameController's bullet list and hides the extra buttons. The info view shows one bullet's stats
 * and hides the grid, and back restores it. Selecting or closing unloads the SelectBullet scene,
 * clears the dialog flag and shows the change button and gauge again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectBulletScene : QUARENEXBaseMonoBehaviour<SelectBulletScene>
{

	BulletButton[] bulletButtons;
	List<BulletData> bullets;

	public Text title;
	public Slider distanceSlider;
	public Slider bounceSlider;
	public Slider frictionSlider;
	public Slider accuracySlider;
	public Slider spinSlider;
	public GameObject infoPanel;
	int selectedIndex;
	public Image selectBulletImage;
	public GameObject infoPlayButton;


    // Start is called before the first frame update
    void Start()
    {
		RefreshButtons();
    }


    public void RefreshButtons()
    {
		infoPanel.SetActive(false);
		GameSettings.isDialogOpen = true;

		bullets = GameController.Instance.bulletPrefabs;

		var i = 0;
		// Sorting by name fixes the order, so the i-th button gets bullets[i].
		bulletButtons = GetComponentsInChildren<BulletButton>().OrderBy(x => x.name).ToArray();
		bulletButtons.ToList().ForEach(button =>
		{
			if(i >= bullets.Count)
			{
				button.gameObject.SetActive(false);
			}else{
				var data = bullets[i];
				button.setBulletData(data);


			}
			i++;

		});


    }


    void FixedUpdate()
    {
        
    }



	public void meatButtonSelect(int index)
	{
		// -1 selects the bullet last opened in the info panel.
		if(index == -1)
		{
			index = selectedIndex;
		}
		GameController.Instance.playClick();
		GameController.Instance.CurrentBullet = index;
		SceneManager.UnloadSceneAsync("SelectBullet");
		GameSettings.isDialogOpen = false;
		UIInputController.Instance.changeMeatButton.SetActive(true);
		GuageController.Instance.gameObject.SetActive(true);
	}

	public void meatButtonInfo(int index)
	{
		infoPanel.SetActive(true);

		bulletButtons.ToList().ForEach(b => b.gameObject.SetActive(false));
		selectedIndex = index;
		// The index is 1-based here: index 1 reads the first button's data. That same value is
		// stored for a later select with -1.
		BulletData data = bulletButtons[index - 1].getBulletData();


		distanceSlider.value = data.DistanceValue;
		bounceSlider.value = data.BounceValue;
		frictionSlider.value = data.FrictionValue;
		accuracySlider.value = data.AccuracyValue;
		spinSlider.value = data.SpinValue;

		selectBulletImage.sprite = data.Image;
		title.text = data.Title;
		// Play is offered only for unlocked bullets.
		infoPlayButton.SetActive(data.isUnlocked);

	}


    public void OnDestroy()
    {
        if (RewardAdController.Instance != null)
        {
			// Leaving the screen requests an ad from the reward ad controller, if one exists.
			RewardAdController.Instance.requestAd(true);
        }

    }

    public void backClick()
	{
		infoPanel.SetActive(false);
		bulletButtons.ToList().ForEach(b => b.gameObject.SetActive(true));
	}

	public void close()
	{

		GameController.Instance.playClick();
		SceneManager.UnloadSceneAsync("SelectBullet");
		GameSettings.isDialogOpen = false;
		UIInputController.Instance.changeMeatButton.SetActive(true);
		GuageController.Instance.gameObject.SetActive(true);

	}


}
