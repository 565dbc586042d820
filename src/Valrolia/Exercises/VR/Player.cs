using UnityEngine;

namespace Valrolia.Exercises.VR
{
    /// <summary>
    /// Player class that handles the playermovement and player related stuff
    /// </summary>
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Cached by Instance on first access; a second Player in the scene destroys itself in
        /// Awake.
        /// </summary>
        private static Player instance;
        [SerializeField] private PlayerUI playerUI;
        [SerializeField] private float height;
        [SerializeField] private GameObject scoreOverviewObject;
        [SerializeField] private GameObject scoreHolder;
        [SerializeField] private GameObject rotateBack;
        [SerializeField] private Valrolia.UI.VR.VRScoreOverview scoreOverview;

        //variables
        private MovementPoint targetPoint;
        private Vector3 target;
        private Vector3 velocity;
        public bool _360Mode;

        [SerializeField] [Header("Audio")] private AudioSource bgmAudioSource;
        [SerializeField] private AudioSource effectsAudioSource;


        /// <summary>
        /// Singleton Logic
        /// </summary>
        public static Player Instance
        {
            get
            {
                // Lazily finds the scene's Player so callers work even before this object's Awake
                // has run.
                if (!instance)
                    instance = FindObjectOfType<Player>();

                if (!instance)
                {
                    Debug.LogError("No instance of player in scene");
                    return null;
                }

                return instance;
            }
        }

        /// <summary>
        /// Encapsulation for scoreOverviewObject
        /// </summary>
        public GameObject ScoreOverviewObject
        {
            get
            {
                return this.scoreOverviewObject;
            }
        }

        /// <summary>
        /// Encapsulation for scoreHolder
        /// </summary>
        public GameObject ScoreHolder
        {
            get
            {
                return this.scoreHolder;
            }
        }

        /// <summary>
        /// Encapsulation for rotateBack GameObject
        /// </summary>
        public GameObject RotateBack
        {
            get
            {
                return this.rotateBack;
            }
        }

        /// <summary>
        /// Encapsulation for scoreOverview
        /// </summary>
        public Valrolia.UI.VR.VRScoreOverview ScoreOverView
        {
            get
            {
                return this.scoreOverview;
            }
        }

        /// <summary>
        /// Encapsulation for targetPoint
        /// </summary>
        public MovementPoint CurrentPosition
        {
            get
            {
                return targetPoint;
            }
        }

        /// <summary>
        /// Encapsulation for PlayerUI
        /// </summary>
        public PlayerUI PlayerUI
        {
            get
            {
                return playerUI;
            }
        }


        private void Awake()
        {
            // Keeps only the first Player found; any duplicate is destroyed and deactivated at
            // once so its Update and other callbacks stop before the deferred Destroy runs.
            if (Instance != this)
            {
                Destroy(gameObject);
                gameObject.SetActive(false);
                return;
            }

            // Starting target at the current position keeps Update from sliding the player
            // anywhere until a point is chosen.
            target = transform.position;
        }

        /// <summary>
        /// This function sets the player's position
        /// </summary>
        /// <param name="point">The destination point</param>
        public void SetCurrentPosition(MovementPoint point)
        {
            // The first call may come with no previous point, so the old point is only disabled
            // when one exists.
            if (targetPoint)
                targetPoint.SetEnabled(false);


            targetPoint = point;

            // Only x and z come from the point; y is always the fixed eye height, so points placed
            // above or below the floor do not move the camera vertically.
            target = new Vector3(point.transform.position.x, height, point.transform.position.z);
            // Snaps instantly, unlike MoveToPosition, which leaves the glide to Update.
            transform.position = target;
        }

        /// <summary>
        /// Move the position to the new target position.
        /// </summary>
        /// <param name="point">The Target point.</param>
        public void MoveToPosition(MovementPoint point)
        {
            // Requires a current point; calling this before SetCurrentPosition has set one throws.
            targetPoint.SetEnabled(false);
            targetPoint = point;
            // Only the target changes here; Update moves the player toward it and re-enables the
            // new point on arrival.
            target = new Vector3(point.transform.position.x, height, point.transform.position.z);
        }

        /// <summary>
        /// Plays background sounds.
        /// </summary>
        /// <param name="bgm">The bgm.</param>
        public void PlayBGM(AudioClip bgm)
        {
            // A null clip is ignored and whatever is already playing keeps playing.
            if (bgm)
            {
                bgmAudioSource.clip = bgm;
                bgmAudioSource.Play();
            }
        }


        /// <summary>
        /// Resets the camera rotations.
        /// </summary>
        public void ResetCameraRotations()
        {
            transform.rotation = Quaternion.identity;
            Camera.main.transform.rotation = Quaternion.identity;
            Camera.main.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Stops background sound.
        /// </summary>
        public void StopBGM()
        {
            if (bgmAudioSource.isPlaying)
                bgmAudioSource.Stop();
        }

        /// <summary>
        /// Plays the one shot.
        /// </summary>
        /// <param name="effect">The effect sound.</param>
        public void PlayOneShot(AudioClip effect)
        {
            // PlayOneShot layers over the current effect, whereas PlayEffect replaces the source's
            // clip.
            effectsAudioSource.PlayOneShot(effect);
        }


        /// <summary>
        /// Plays the effect.
        /// </summary>
        /// <param name="effect">The effect sound.</param>
        public void PlayEffect(AudioClip effect)
        {
            if (effect)
            {
                effectsAudioSource.clip = effect;
                effectsAudioSource.Play();
            }

        }

        /// <summary>
        /// Stops the effect.
        /// </summary>
        public void StopEffect()
        {
            if (effectsAudioSource.isPlaying)
                effectsAudioSource.Stop();
        }

        /// <summary>
        /// Enable the score overview
        /// </summary>
        public void EnableEndscreen()
        {
            // Shows the overview and score panel and hides the rotate-back object before the score
            // is filled in.
            scoreOverviewObject.SetActive(true);
            RotateBack.SetActive(false);
            ScoreHolder.SetActive(true);
            scoreOverview.setScore();
        }

        /// <summary>
        /// Update each frame to move the player smoothly till the target position
        /// </summary>
        private void Update()
        {
            // 0.01 is the arrival tolerance; inside it no movement happens.
            if (Vector3.Distance(transform.position, target) > 0.01f)
            {
                // SmoothDamp with a 0.5 s smooth time eases in and out; velocity must persist
                // between frames for the damping to work.
                transform.position = Vector3.SmoothDamp(transform.position, target, ref velocity, 0.5f);

                // The arrived point is re-enabled only on the frame the player crosses into the
                // tolerance, and disabled again when the next move starts.
                if (Vector3.Distance(transform.position, target) <= .01f)
                    targetPoint.SetEnabled(true);
            }

        }
    }
}
