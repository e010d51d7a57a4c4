/*
 * Drives a fox that wanders between random targets and can pick up a bullet, carry it toward
 * random dropoff points and drop it when a capture timer runs out. OnUpdate is the hub: it
 * initializes lazily, turns key releases into time penalties, runs the capture timer and the
 * shared capture slider, fires the animal action when ActionId changes, holds a carried bullet at
 * carryPosition, and steers the AI toward a dropoff or a wander target. Attack starts a carry,
 * OnTargeArrived switches dropoffs and DropBullet releases the bullet, all through the shared
 * hasBullet, bullet, releaseCapture and target state.
 */
using MalbersAnimations;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class FoxObstacleController : QUARENEXTouchMonoBehaviour<FoxObstacleController>
{
    public enum animalActions
    {
        None = 0,
        SetToWalk = 1,
        SetToTrot = 2,
        SetToRun = 3,
        AttackRandom = 4,
        Attack1 = 5,
        Attack2 = 6,
        Attack3 = 7,
        Attack4 = 8,
        //Animal Things
        Dig = 9,
        Drink = 10,
        Eat = 11,
        Lie = 12,
        Sleep =13,
        Crawl = 14,
        Stand = 15,
        Jump = 16,
        Stun = 17
    }

    Animal animal;
    AnimalAIControl ai;
    /// <summary>
    /// Wander destinations; one is picked at random and kept for a random span between randomMin
    /// and randomMax.
    /// </summary>
    public List<Transform> ramdomTargets = new List<Transform>();
    /// <summary>
    /// Destinations while carrying; Attack picks one at random, and OnTargeArrived switches to
    /// another.
    /// </summary>
    public List<Transform> ramdomDropoffs = new List<Transform>();
    public Transform target;
    float targetMaxTimeElasped;
    public float randomMax = 10;
    public float randomMin = 5;
    float timeElasped = 0;
    Transform currentRandomTarget = null;
    public Transform carryPosition;
    public Transform followPosition;
    
    /// <summary>
    /// True once the bullet has been dropped but not yet cleared; it stops both the carry
    /// positioning and the capture timer.
    /// </summary>
    public bool releaseCapture { get; set; }
    float? releaseTimer = null;
    public float maxReleaseTimerWait = 10;
    private Color toColor;
    private float capturedTimer;
    
    public animalActions ActionId = animalActions.SetToWalk;
    /// <summary>
    /// Maps each animalActions value to a delegate. OnUpdate invokes the one for ActionId, and
    /// other methods invoke entries directly.
    /// </summary>
    Dictionary<animalActions, System.Action> actions = new Dictionary<animalActions, System.Action>();

    /// <summary>
    /// The last action fired; OnUpdate invokes an action only when ActionId differs from this
    /// value.
    /// </summary>
    private animalActions previousActionId = animalActions.None;

    NavMeshAgent agent;

    public GameObject bullet { get; set; }
    public bool hasBullet { get; set; }

    /// <summary>
    /// Runs every update. While an unreleased bullet is held, it counts up capturedTimer, shows the
    /// remaining time on the shared slider and drops the bullet at the limit. Once the bullet is
    /// gone, it resets the timer and may hide the slider.
    /// </summary>
    void UpdateCapturedTimer()
    {
        if (bullet != null && hasBullet && !releaseCapture)
        {
            capturedTimer += Time.deltaTime;

            FireController controller = bullet.gameObject.GetComponentAssociated<FireController>();


            Slider slider = UIInputController.Instance.CaptureSlider;
            Text timer = UIInputController.Instance.CaptureTimer;

            //Do the Timer UI Stuff
            if (slider != null)
            {
                var sliderImage = slider.fillRect.GetComponent<Image>();
                if (!slider.gameObject.activeInHierarchy)
                {
                    slider.gameObject.SetActive(true);
                    //Bug Catcher: Check for insufficent time, In Inspector Use 2 or higher
                    if (controller.MaxCapturedTimeSeconds < 2)
                    {
                        controller.MaxCapturedTimeSeconds = 2;
                    }

                    slider.maxValue = controller.MaxCapturedTimeSeconds;
                    sliderImage.color = new Color32(56, 161, 36, 255); //Green
                    toColor = sliderImage.color;
                }
                // Shows the time remaining: with a limit of 10 and 3.2 seconds captured, the
                // slider sits at 6.8 and the text reads 7.
                slider.value = controller.MaxCapturedTimeSeconds - capturedTimer;

                //Display Timer
                if (timer != null)
                {
                    timer.text = Mathf.Ceil(slider.value).ToString();
                }

                if (capturedTimer >= controller.MaxCapturedTimeSeconds)
                {
                    slider.gameObject.SetActive(false);
                }

                //If half way there
                float percent = capturedTimer / controller.MaxCapturedTimeSeconds;
                // With a limit of 10, 3 seconds gives 0.3, so the color fades toward orange; past
                // 5 seconds it fades toward red. Below a quarter, the color snaps to green at
                // once.
                if (percent > 0.5f)
                {
                    toColor = new Color32(255, 37, 0, 255); //Red
                }
                else if (percent > 0.25f)
                {
                    toColor = new Color32(255, 185, 2, 255); //Orange
                }
                else
                {
                    sliderImage.color = new Color32(56, 161, 36, 255); //Green
                    toColor = sliderImage.color;

                }

                // Fades a little per frame toward the target color. At a 1/60 s frame it moves under
                // 1% of the way, so color changes lag.
                sliderImage.color = Color.Lerp(sliderImage.color, toColor, Time.deltaTime * .5f);
            }

            if (capturedTimer >= controller.MaxCapturedTimeSeconds)
            {
                DropBullet();
            }
        }
        else if (bullet == null)
        {
            // Reached only when no bullet is held; a held but released bullet leaves the timer
            // untouched until the bullet disappears.
            capturedTimer = 0;
            releaseCapture = false;
            Slider slider = UIInputController.Instance.CaptureSlider;

            // The slider is shared, so it is hidden only when no bird and no fox controller is
            // carrying a bullet.
            var hasOtherBullet = BirdObstacle.Instances.Any(x => x.carryBullet) ||
                Instances.Any(x => x.hasBullet);

            if (!hasOtherBullet && slider != null && slider.gameObject.activeInHierarchy)
            {
                slider.gameObject.SetActive(false);
            }
        }
    }


    // Use this for initialization
    void Start()
    {
        initialize();
    }

    protected override void OnAwake()
    {
        initialize();
    }

    /// <summary>
    /// Once animal is set, later calls return early, so the listeners and the action table are set
    /// up once, even though OnAwake, Start and OnUpdate all call this. Each delegate checks isReady
    /// first and does nothing while the animal is missing.
    /// </summary>
    void initialize()
    {
        if (animal != null)
        {
            return;
        }
        agent = GetComponent<NavMeshAgent>();
        animal = GetComponent<Animal>();
        ai = GetComponent<AnimalAIControl>();
        animal.OnAttack.AddListener(OnAttackAction);
        ai.OnTargetArrived.AddListener(OnTargeArrived);

        // Besides the null test, compares the animal's string form with "null"; the same double
        // test is applied to bullet and target elsewhere in this class.
        System.Func<bool> isReady = () => animal != null && animal.ToString() != "null";

        actions = new Dictionary<animalActions, System.Action>();

        actions.Add(animalActions.None, () => { return; });

        actions.Add(animalActions.SetToWalk, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.Speed1 = true;
        });
        actions.Add(animalActions.SetToTrot, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.Speed2 = true;
        });
        actions.Add(animalActions.SetToRun, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.Speed3 = true;
        });
        actions.Add(animalActions.AttackRandom, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAttack();
        });
        actions.Add(animalActions.Attack1, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAttack(1);
        });
        actions.Add(animalActions.Attack2, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAttack(2);
        });
        actions.Add(animalActions.Attack3, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAttack(3);
        });
        actions.Add(animalActions.Attack4, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAttack(4);
        });
        actions.Add(animalActions.Dig, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAction(10);
            animal.Loops = 1;
        });
        actions.Add(animalActions.Drink, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAction(7);
            animal.Loops = 1;
        });
        actions.Add(animalActions.Eat, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAction(2);
            animal.Loops = 2;
        });
        actions.Add(animalActions.Lie, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAction(11);
        });
        actions.Add(animalActions.Sleep, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAction(6);
        });
        actions.Add(animalActions.Crawl, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetAction(9);
        });
        actions.Add(animalActions.Stand, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.Speed = 1;
        });
        actions.Add(animalActions.Jump, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetJump();
        });
        actions.Add(animalActions.Stun, () =>
        {
            if (!isReady.Invoke())
            {
                return;
            }
            animal.SetStun(3);
        });
    }

    protected override void OnUpdate()
    {
        if (animal == null || actions.Count == 0)
        {
            initialize();
        }

        // Releasing any of these keys counts as a touch and adds to the capture time, just as a
        // screen touch does.
        if (Input.GetKeyUp(KeyCode.Space)
            || Input.GetKeyUp(KeyCode.LeftControl)
             || Input.GetKeyUp(KeyCode.LeftShift)
              || Input.GetKeyUp(KeyCode.LeftAlt))
        {
            TouchDetected();
        }
        UpdateCapturedTimer();

        //Update Actions
        if (previousActionId != ActionId)
        {
            previousActionId = ActionId;
            if (actions.ContainsKey(ActionId))
            {
                actions[ActionId].Invoke();
            }
        }

        // Clears the carry state once the held bullet reads as gone, so a later Attack can pick up
        // another.
        if (hasBullet)
        {
            if (bullet == null || bullet.ToString() == "null")
            {
                bullet = null;
                hasBullet = false;
                releaseCapture = false;

                target = null;

            }

        }

        //Update Bullet if any
        if (bullet != null && bullet.ToString() != "null" && carryPosition != null && !releaseCapture)
        {
            Debug.Log($"Carry meat: {transform.position}");
            bullet.transform.position = carryPosition.position;
            bullet.transform.rotation = carryPosition.rotation;
        }

        //Stops after a certain time.
        if (target != null && target.ToString() != "null")
        {
            // This is assigned every frame while a target exists, but the change check above fires
            // the run action only once.
            ActionId = animalActions.SetToRun;
            ai.SetTarget(target);
            // Pushes the wander timer past its limit, so as soon as target is cleared the next
            // update picks a fresh random target.
            timeElasped = targetMaxTimeElasped + 1;
        }
        else
        {
            timeElasped += Extensions.deltaTimeScaled();
            if (timeElasped >= targetMaxTimeElasped)
            {
                currentRandomTarget = null;
            }

            if (currentRandomTarget == null)
            {
                // Ordering by fresh GUIDs shuffles the list. An empty list yields null, and then
                // the AI target is left as it was.
                currentRandomTarget = ramdomTargets
                    .OrderBy(x => System.Guid.NewGuid())
                    .FirstOrDefault();
                timeElasped = 0;
                targetMaxTimeElasped = UnityEngine.Random.Range(randomMin, randomMax);
                actions[animalActions.SetToTrot].Invoke();
            }

            if (currentRandomTarget != null)
            {
                ai.SetTarget(currentRandomTarget);
            }
        }
    }

    //Picks up the bullet
    public void Attack(GameObject attacked)
    {
        if (hasBullet)
        {
            return;
        }

        // The attack animation plays on every call, even when nothing is picked up.
        actions[animalActions.AttackRandom].Invoke();

        FireController controller = attacked.gameObject.GetComponentAssociated<FireController>();


        // A bullet already captured and given a follow position is held by another captor and is
        // left alone.
        if (controller != null && controller.IsCaptured &&
            controller.CapturedFollowPosition != null)
        {
            return;
        }

        // Capture: freeze the bullet, mark it captured with followPosition, start carrying it, and
        // choose a random dropoff as target for OnUpdate to steer toward.
        if (controller != null && !controller.IsCaptured)
        {
            releaseCapture = false;
            hasBullet = true;
            controller.StopVelocity();
            controller.IsCaptured = true;
            controller.CapturedFollowPosition = followPosition;
            // What is carried is the controller's body object, which may differ from the attacked
            // object.
            bullet = controller.getBodyTransform().gameObject;
            bullet.transform.position = carryPosition.position;
            bullet.transform.rotation = carryPosition.rotation;

            target = ramdomDropoffs
                    .OrderBy(x => System.Guid.NewGuid())
                    .FirstOrDefault();
            // Clears the current target. The next update sets the dropoff.
            ai.SetTarget(null);
        }
    }

    /// <summary>
    /// Callback for the animal's attack: plays the eat action, then switches to run speed.
    /// </summary>
    void OnAttackAction()
    {
        actions[animalActions.Eat].Invoke();
        actions[animalActions.SetToRun].Invoke();
    }

    /// <summary>
    /// When the fox arrives while carrying, it picks a different dropoff so it keeps moving. With
    /// only one dropoff, the Where leaves nothing and the target stays the same.
    /// </summary>
    void OnTargeArrived(Transform pos)
    {
        if (hasBullet && bullet != null && bullet.ToString() != "null" && !releaseCapture)
        {
            //New Target, new drop off else, this fox is too lazy
            Transform newTarget = ramdomDropoffs
                .Where(x => x != target)
                .OrderBy(x => System.Guid.NewGuid())
                .FirstOrDefault();

            if (newTarget != null)
            {
                target = newTarget;
            }
        }

    }

    /// <summary>
    /// Restarts the bullet's motion and sets releaseCapture so carrying and the timer stop. It then
    /// clears target so wandering resumes, uncaptures the bullet and destroys the controller's
    /// object after 4 seconds.
    /// </summary>
    void DropBullet()
    {
        if (hasBullet && bullet != null && bullet.ToString() != "null" && !releaseCapture)
        {
            //get the bullet and set it to free
            FireController controller = bullet.gameObject.GetComponentAssociated<FireController>();
            controller.StartVelocity();
            releaseCapture = true;

            target = null;

            controller.IsCaptured = false;
            controller.CapturedFollowPosition = null;

            Destroy(controller.gameObject, 4);
        }

    }


    /// <summary>
    /// Sets the State of the animal based on the player action
    /// </summary>
    /// <param name="action"></param>
    public void SetAction(animalActions action)
    {
        // Example: SetAction(Jump) while ActionId is already Jump resets this value to None, so
        // the next update fires the jump again. SetAction(None) fires nothing.
        previousActionId = animalActions.None;
        ActionId = action;
    }

    void TouchDetected()
    {

        if (bullet != null && hasBullet && !releaseCapture) //Only drop if the transformation has not completed
        {
            // Each touch adds 4 seconds: with a limit of 10, three touches reach 12, and the
            // bullet drops on the next timer check.
            capturedTimer += 4f;
        }
    }
    protected override void OnTouchEnd(IEnumerable<TouchDetail> touches)
    {
        TouchDetected();
    }
}
