using UnityEngine;

/// <summary>
/// Control programatically a list of animations in a sprite renderer
/// </summary>
[ExecuteInEditMode]
public class GenericSpriteSheet : MonoBehaviour {

	/// <summary>
    /// The different animations we want to play over time.
    /// </summary>
    public SpriteAnim[] Animations;

	/// <summary>
    /// The animation we're currently playing
    /// </summary>
    [Header("Control this with an animation")]
    public float CurrentAnimation;
	
	/// <summary>
    /// The current frame in the current animation.
    /// </summary>
    public float CurrentFrame;

    /// <summary>
    /// Reference to the SpriteRenderer
    /// </summary>
    SpriteRenderer SR;

	/// <summary>
    /// Simple sprite animation
    /// </summary>
    [System.Serializable]
    public class SpriteAnim {
		
		/// <summary>
        /// Name of the sprite animation
        /// </summary>
		public string Name;

		/// <summary>
        /// Array of sprites that make up the animation
        /// </summary>
		public Sprite[] AllFrames;

		/// <summary>
        /// How the frames should be rounded, for triggering the next sprite at the right time
        /// </summary>
        [Tooltip("How to round the Current Frame value")]
		public RoundingMethod Rounding;

		/// <summary>
        /// How the animation loops: ping pongs, clamps or loops.
        /// </summary>
        public ClampMethod Clamping;

        /// <summary>
        /// Whether or not to play in reverse.
        /// </summary>
        public bool PlayInReverse;

	}

	/// <summary>
    /// How to round the current frame
    /// </summary>
    public enum RoundingMethod { Floor, Round, Ceil }

    /// <summary>
    /// How of animation loops: ping pongs, clamps or loops.
    /// </summary>
    public enum ClampMethod { Clamp, Loop, PingPong }

    /// <summary>
    /// SR is only fetched here, and LateUpdate does nothing until it is set.
    /// </summary>
    private void Start() {
		
		//Grab the sprite renderer
		SR = GetComponent<SpriteRenderer>();

	}

	//Playing the animations in late update so it happens after characters make animation updates
    void LateUpdate() {

		//In case the sprite has been deleted, ignore whatever happens
		if (!SR || Animations == null)
			return;

		//Dont bother doing anything if there's no animations
		if (Animations.Length == 0)
			return;

		//Make sure the animation is valid
		int actualAnim = Mathf.Clamp(Mathf.FloorToInt(CurrentAnimation), 0, Animations.Length - 1);
		// CurrentAnimation is floored and clamped, so 2.7 picks 2, -1 picks 0 and anything past
		// the end picks the last.
		if (Animations[actualAnim] == null)
			return;

		//Make sure the animation has at least some frames
		if (Animations[actualAnim].AllFrames == null)
			return;
		if (Animations[actualAnim].AllFrames.Length == 0)
			return;

		//Determine which frame to play. Frame may be out of range, but we'll deal with it in a moment.
		int actualFrame;
		// Rounding decides when the sprite switches. With Floor, 1.9 still shows frame 1, and with
		// Round it shows frame 2.
		switch (Animations[actualAnim].Rounding) {
			case RoundingMethod.Ceil:
				actualFrame = Mathf.CeilToInt(CurrentFrame);
				break;
			case RoundingMethod.Floor:
				actualFrame = Mathf.FloorToInt(CurrentFrame);
				break;
			case RoundingMethod.Round:
			default:
				actualFrame = Mathf.RoundToInt(CurrentFrame);
				break;
		}

		//Check whether we are in or out of range on the animation
		bool rewinding = false;
		switch (Animations[actualAnim].Clamping) {
			case ClampMethod.Clamp:
				//Make sure the frame is a valid array index
				actualFrame = Mathf.Clamp(actualFrame, 0, Animations[actualAnim].AllFrames.Length - 1);
				break;

			case ClampMethod.Loop:
				// Integer division truncates toward zero, so a negative frame leaves a negative
				// remainder that the next step wraps. With 4 frames, 9 gives 1 and -3 gives 1.
				actualFrame -= Animations[actualAnim].AllFrames.Length * (actualFrame / Animations[actualAnim].AllFrames.Length);
				if (actualFrame < 0)
					actualFrame += Animations[actualAnim].AllFrames.Length;
				break;

			case ClampMethod.PingPong:
				//Simulate pingponging by determining if we are in "rewind" mode
				rewinding = (actualFrame / Animations[actualAnim].AllFrames.Length) % 2 == 0 ? false : true;
			
				//Then, like loop, make sure the frame is inside of the array indices
				actualFrame -= Animations[actualAnim].AllFrames.Length * (actualFrame / Animations[actualAnim].AllFrames.Length);
				if (actualFrame < 0)
					actualFrame += Animations[actualAnim].AllFrames.Length;

				//And then finally invert if required
				if (rewinding)
					actualFrame = Animations[actualAnim].AllFrames.Length - 1 - actualFrame;
				break;
		}

		//In reverse mode, describing the list goes backwards.
		if (Animations[actualAnim].PlayInReverse) {
			// This is applied after range handling, so the index stays valid.
			actualFrame = Animations[actualAnim].AllFrames.Length - 1 - actualFrame;
		}

		//Update the image with an ACTUAL calculated sprite frame
		SR.sprite = Animations[actualAnim].AllFrames[actualFrame];

    }
}
