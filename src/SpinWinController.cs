/*
 * Shows the result of the prize wheel and applies its reward. The constructor builds a table from
 * SlotSpinItem runtime type to handler. ShowPrize picks a handler, using the base SlotSpinItem
 * entry when Quantity is below 1, then stores it and starts a timer. After maxElaspedTime seconds,
 * Update opens the container once and runs the handler, which fills the UI, changes the inventory
 * or spinner items, and sets completeSpin. A Space release or an ended touch then runs
 * completeSpin, which calls EndScene, ResetSpin or loads CollectPrize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SpinWinController : QUARENEXBaseMonoBehaviour<SpinWinController>
{
    public GameObject container;
    private bool hasWin;
    private float maxElaspedTime = 1.5f;
    public Text titleText;
    public Text xText;
    public Text xMultiplierText;
    public Image prizeImage;
    public GameObject TouchCaption;
    /// <summary>
    /// Lookup is by exact runtime type, so a type that is not registered here finds no handler.
    /// </summary>
    private Dictionary<Type, Action<SlotSpinItem>> _functions = new Dictionary<Type, Action<SlotSpinItem>>();
    /// <summary>
    /// Null means no prize is pending; otherwise it holds the seconds since ShowPrize accepted an
    /// item.
    /// </summary>
    private float? elaspedTime;
    private Action<SlotSpinItem> _action;
    private SlotSpinItem _item;
    /// <summary>
    /// Starts as a no-op; every handler replaces it with the action a later tap triggers.
    /// </summary>
    private Action completeSpin = () =>
    {
    };

    public SpinWinController()
    {
        this._functions.Add(typeof(SlotSpinItemBullet), (data) =>
            {
                var itemData = (SlotSpinItemBullet)data;

                this.xText.gameObject.SetActive(true);
                this.xMultiplierText.gameObject.SetActive(true);
                this.titleText.gameObject.SetActive(true);
                this.prizeImage.gameObject.SetActive(true);

                this.titleText.text = itemData.Title;
                this.xMultiplierText.text = itemData.Quantity.ToString();
                this.prizeImage.sprite = itemData.image.sprite;

                // Bullets are merged by ID: an existing entry gains the quantity, otherwise a new
                // entry is added; Convert.ToInt32 rounds a float to the nearest integer, with
                // halves going to even, so 2.5 becomes 2.
                var inventoryItem = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(x => x.Id == itemData.bulletData.ID);

                if (inventoryItem == null)
                {
                    GameSettings.preferences.bulletInventory.Items.Add(
                        new BulletInventory()
                        {
                            Id = itemData.bulletData.ID,
                            Count = System.Convert.ToInt32(itemData.Quantity)
                        });
                }
                else
                {
                    inventoryItem.Count += System.Convert.ToInt32(itemData.Quantity);
                }

                // Saved when the prize is shown, so the reward is kept even if the player never
                // taps to continue.
                GameSettings.preferences.Save();
                this.completeSpin = () =>
                {
                    this.EndScene();
                };
            });

        this._functions.Add(typeof(SlotSpinItemPrize), (data) =>
              {
                  var itemData = (SlotSpinItemPrize)data;

                  this.xText.gameObject.SetActive(false);
                  this.xMultiplierText.gameObject.SetActive(false);
                  this.titleText.gameObject.SetActive(true);
                  this.prizeImage.gameObject.SetActive(true);

                  this.titleText.text = itemData.Title;
                  this.xMultiplierText.text = itemData.Quantity.ToString();
                  this.prizeImage.sprite = itemData.image.sprite;

                  this.completeSpin = () =>
                  {
                      // The spinner scene is unloaded and winPrize is flagged before CollectPrize
                      // is added.
                      SceneManager.UnloadSceneAsync("SpinForPrize");
                      GameSettings.winPrize = true;
                      SceneManager.LoadScene("CollectPrize", LoadSceneMode.Additive);
                  };
              });

        this._functions.Add(typeof(SlotSpinItemFreeSpin), (data) =>
             {
                 var itemData = (SlotSpinItemFreeSpin)data;

                 this.xText.gameObject.SetActive(false);
                 this.xMultiplierText.gameObject.SetActive(false);
                 this.titleText.gameObject.SetActive(true);
                 this.prizeImage.gameObject.SetActive(true);

                 this.titleText.text = itemData.Title;
                 this.xMultiplierText.text = itemData.Quantity.ToString();
                 this.prizeImage.sprite = itemData.image.sprite;


                 // The first spinner child with Quantity 0 donates its sprite and title, and the
                 // free-spin slot drops to Quantity 0. A later landing on that slot therefore
                 // falls under the below-1 rule and goes to the base handler instead of granting
                 // another free spin.
                 var winItem = SpinnerController.Instance.children.FirstOrDefault(x => x.Quantity == 0f);
                 var freeSpin = SpinnerController.Instance.children.OfType<SlotSpinItemFreeSpin>().FirstOrDefault();

                 freeSpin.image.sprite = winItem.image.sprite;
                 freeSpin.Title = winItem.Title;
                 freeSpin.Quantity = 0f;
                 freeSpin.captionText.gameObject.SetActive(false);

                 // Doubles every bullet and mystery item on the spinner, for example 3 to 6; their
                 // LateUpdate shows the new value.
                 SpinnerController.Instance.children.OfType<SlotSpinItemBullet>().ToList().ForEach(x =>
                 {
                     x.Quantity *= 2;
                 });

                 SpinnerController.Instance.children.OfType<SlotSpinItemMistery>().ToList().ForEach(x =>
                 {
                     x.Quantity *= 2;
                 });

                 this.completeSpin = () =>
                 {
                     // A free spin leaves the scene open and only resets, so the player can spin
                     // again with the doubled values.
                     ResetSpin();
                 };
             });

        this._functions.Add(typeof(SlotSpinItemMistery), (data) =>
              {
                  var itemData = (SlotSpinItemMistery)data;

                  this.xText.gameObject.SetActive(true);
                  this.xMultiplierText.gameObject.SetActive(true);
                  this.titleText.gameObject.SetActive(true);
                  this.prizeImage.gameObject.SetActive(true);

                  this.titleText.text = itemData.Title;
                  this.xMultiplierText.text = itemData.Quantity.ToString();
                  this.prizeImage.sprite = itemData.image.sprite;

                  // The mystery item's own Quantity is added to each bullet ID on the spinner;
                  // with Quantity 2 and three bullet items, each of those three IDs gains 2.
                  SpinnerController.Instance.children.OfType<SlotSpinItemBullet>().ToList().ForEach(x =>
                    {
                        var inventoryItem = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(y => y.Id == x.bulletData.ID);

                        if (inventoryItem == null)
                        {
                            GameSettings.preferences.bulletInventory.Items.Add(
                                new BulletInventory()
                                {
                                    Id = x.bulletData.ID,
                                    Count = System.Convert.ToInt32(itemData.Quantity)
                                });
                        }
                        else
                        {
                            inventoryItem.Count += System.Convert.ToInt32(itemData.Quantity);
                        }

                    });

                  GameSettings.preferences.Save();
                  this.completeSpin = () =>
                    {
                        this.EndScene();
                    };
              });

        // Fallback used when Quantity is below 1: it grants nothing and only shows the title and
        // image.
        this._functions.Add(typeof(SlotSpinItem), (data) =>
                {
                    this.xText.gameObject.SetActive(false);
                    this.xMultiplierText.gameObject.SetActive(false);
                    this.titleText.gameObject.SetActive(true);
                    this.prizeImage.gameObject.SetActive(true);

                    this.titleText.text = data.Title;
                    this.prizeImage.sprite = data.image.sprite;
                this.completeSpin = () =>
                {
                    this.EndScene();
                };

                });
    }

    // Use this for initialization
    void Start()
    {
        if (StartGameController.Instance != null)
        {
            // Hides the loading panel and menu when the start scene is loaded underneath.
            StartGameController.Instance.loadingPanel.SetActive(false);
            StartGameController.Instance.MenuObjects.SetActive(false);
        }

        if (GameController.Instance != null)
        {
            MainCameraController.Instance.DisableCamera(true);
            GameController.Instance.GetCannonPlayerState().gameObject.SetActive(false);
            GameController.Instance.ControlsContainer.transform.parent.gameObject.SetActive(false);
        }

        // The result panel and touch caption stay hidden until a prize has waited out the reveal
        // delay.
        this.container.SetActive(false);
        this.TouchCaption.SetActive(false);
        GameSettings.isDialogOpen = true;
        this.hasWin = false;
    }

    private void EndScene()
    {
        // With neither controller present, the scene has no start or game scene to return to, so
        // it only resets for another spin.
        if (GameController.Instance == null && StartGameController.Instance == null)
        {
            this.ResetSpin();
            return;
        }

        this.hasWin = false;
        this.elaspedTime = null;
        this.container.SetActive(false);


        // The cooldown advances unless the game is in campaign mode with the course complete.
        if (!GameSettings.isCampaignMode || !GameSettings.isCourseComplete)
        {
            GameSettings.preferences.spinLevel++;

            var spinTimer = String.Empty;

            // spinLevel is checked after the increment: 1 gives 30 minutes, 2 gives 60 minutes, 3
            // gives 2 hours, and 4 or more gives 4 hours.
            if (GameSettings.preferences.spinLevel < 2)
            {
                GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime.AddMinutes(30);
                spinTimer = "30 mins";
            }
            else if (GameSettings.preferences.spinLevel < 3)
            {
                GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime.AddMinutes(60);
                spinTimer = "1 hr";
            }
            else if (GameSettings.preferences.spinLevel < 4)
            {
                GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime.AddHours(2);
                spinTimer = "2 hrs";
            }
            else if (GameSettings.preferences.spinLevel >= 4)
            {
                GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime.AddHours(4);
                spinTimer = "4 hrs";
            }

            GameSettings.preferences.Save();
        }

        SceneManager.LoadScene("StartGame", LoadSceneMode.Single);
    }

    /// <summary>
    /// Returns to StartGame without touching spinLevel or nextSpinOn.
    /// </summary>
    public void CloseScene()
    {
        SceneManager.LoadScene("StartGame", LoadSceneMode.Single);
    }

    private void ResetSpin()
    {
        this.elaspedTime = null;
        this.container.SetActive(false);
        this.TouchCaption.SetActive(false);
        GameSettings.isDialogOpen = true;
        // Clearing the spinner's flag lets it accept flicks again; hasWin is cleared so ShowPrize
        // accepts the next result.
        SpinnerController.Instance.isSpinning = false;
        this.hasWin = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (this.elaspedTime.HasValue)
        {
            this.elaspedTime += Time.deltaTime;

            // Example: with maxElaspedTime 1.5, the panel opens on the first frame after 1.5
            // seconds have passed since ShowPrize.
            if (elaspedTime > this.maxElaspedTime)
            {
                // The container's active state acts as a run-once guard, because every
                // completeSpin path hides it again or leaves the scene.
                if (!this.container.activeInHierarchy)
                {
                    this.container.SetActive(true);
                    this.TouchCaption.SetActive(true);
                    this._action(this._item);
                    // The scale is set after the handler, so each item's scaleImageMultiplier
                    // replaces any earlier scale.
                    this.prizeImage.transform.localScale = new Vector3(1 * this._item.scaleImageMultiplier, 1 * this._item.scaleImageMultiplier, 1 * this._item.scaleImageMultiplier);
                }

                var hasTouch = false;

                // Input is read in the same frame the panel opens, so a touch that ends in that
                // frame completes immediately.
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    hasTouch = true;
                }

                if (Input.touches.Any(x => x.phase == TouchPhase.Ended))
                {
                    hasTouch = true;
                }

                if (hasTouch)
                {
                    this.completeSpin();
                }
            }
        }
    }

    public void ShowPrize(SlotSpinItem item)
    {
        // SpinnerController calls this on every physics step while the wheel stops, so only the
        // first call is taken until hasWin is cleared.
        if (this.hasWin)
        {
            return;
        }

        Action<SlotSpinItem> handler = (data) =>
        {
        };

        var itemType = item.GetType();

        // For example, Quantity 0 or 0.5 uses the base SlotSpinItem handler whatever the item's
        // subtype is.
        if (item.Quantity < 1f)
        {
            itemType = typeof(SlotSpinItem);
        }

        // An unregistered type hides the panel and leaves hasWin false, so a later call can try
        // again.
        if (!this._functions.TryGetValue(itemType, out handler))
        {
            this.container.SetActive(false);
            return;
        }

        this.hasWin = true;
        this._action = handler;
        this._item = item;
        this.container.SetActive(false);
        this.TouchCaption.SetActive(false);
        // Starting the timer at zero begins the reveal delay that Update counts.
        this.elaspedTime = 0f;
    }
}
