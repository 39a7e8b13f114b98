/*
 * Drives the player melon in a 2D Unity scene: keys charge and release a jump, push and spin it
 * sideways, and double-tap to dash, while physics contacts apply damage and decide how the run
 * ends. Update handles the jump and tap keys, dash timeouts and the dead melon each frame.
 * FixedUpdate reads the held arrows, updates descending and in_space, then runs manageGravity
 * (skipped while paused), manageReentry, manageMusic and manageIndications. The pause flag is
 * shared state: charging, death and landing set it, and OnCollisionEnter2D ignores contacts while
 * it is set. A jump runs startChargeJump, then chargeJump on each held frame, then releaseJump,
 * which sets jumped; descending follows once the fall begins, and a landing needs it.
 */
using UnityEngine;

[System.Serializable]
public class MelonController2D : MonoBehaviour 
{
	
	/// <summary>
	/// Suffix appended to sound and texture resource paths. Start sets it to "_hallo" on certain
	/// calendar days and leaves it empty otherwise; with it set, birds skip their feather effect
	/// and the helmet crack sound is replaced.
	/// </summary>
	private string variant = string.Empty;
	
	/// <summary>
	/// Angular speed set while an arrow is held; linear_speed caps the sideways velocity at the
	/// same time. The space_ pair below replaces both above space_height.
	/// </summary>
	public float speed;	
	public float linear_speed;
	
	public float space_speed;
	public float space_linear_speed;
	
	/// <summary>
	/// Recomputed every physics step from the height. It selects the space speeds, space hardness,
	/// space gravity and the dead melon's scale.
	/// </summary>
	public bool in_space;
	public bool deep_space;
	
	/// <summary>
	/// Multiplied by the charged impulse when the jump is released.
	/// </summary>
	public float jump_force;
	
	public float max_velocity;
	
	/// <summary>
	/// At zero or below, a contact ends the run as Death and Update swaps in the broken melon.
	/// max_health scales the life bar, and above 200 it lets the suit break when health reaches
	/// 200.
	/// </summary>
	public int health = 100;
	public int max_health = 100;
	
	/// <summary>
	/// A contact must exceed this rounded vertical speed to do damage. Reentry effects also use it,
	/// even in space, while space_hardness replaces it only for contacts made in space.
	/// </summary>
	public float hardness;
	public float space_hardness;
	public float space_gravity = 0.1F;
	
	public bool showingDeadMelon;
	
	public float best_h;
	
	/// <summary>
	/// Starts true, so a release with no held charge frame does nothing; the held-space branch of
	/// Update clears it.
	/// </summary>
	public bool lock_jump = true;
	
	/// <summary>
	/// Set once the melon has jumped and is falling, and never cleared in this class. It gates
	/// landing, space gravity, reentry effects, music and the bed arrow.
	/// </summary>
	public bool descending;
	
	public int space_height;
	
	/// <summary>
	/// While set, manageGravity is skipped and all collisions are ignored.
	/// </summary>
	public bool pause;
	
	/// <summary>
	/// Grows by jump_scale per second of held charge.
	/// </summary>
	public float impulse;
	
	public GameObject UICam;
	
	public bool charging_jump;
	public int jump_scale = 1;
	
	/// <summary>
	/// Set by releaseJump. It enables damage, dashing, the indicators and the descending check.
	/// </summary>
	public bool jumped;
	public bool landed;
	
	/// <summary>
	/// The fault flag is set by touching a bar-tagged object and turns a standard landing into
	/// Fault. success is set on Success, while fail is only read here, where it blocks Success.
	/// </summary>
	public bool fault;
	public bool success;
	public bool fail;
	public bool moon_landed;
	public bool mars_landed;
	
	/// <summary>
	/// Set once the melon rises above the object named Bar; a standard landing without it ends as
	/// Fail.
	/// </summary>
	public bool min_height_passed;
	
	public bool tele_dash;
	/// <summary>
	/// Units the transform moves sideways per dash.
	/// </summary>
	public int dash_distance;
	
	public bool space_suit;
	
	/// <summary>
	/// Radar distance for ordinary obstacles; the moon uses twice this and Mars three times.
	/// </summary>
	public float radar_range = 10.0F;
	
	public GameObject moon;
	public GameObject mars;
	public GameObject indicator_group;
	public GameObject indicator_bed_group;
	
	public GameObject tutorGroup;
	
	public GameObject lifeBar;
	
	public GameObject reentry_fx;
	public GameObject tele_fx;
	public float tele_time;
	
	/// <summary>
	/// Name of the end screen child to show, one of Death, Fault, Success or Fail.
	/// </summary>
	public string end_type;
	
	public bool firstMove;
	
	// Private memeber data
	private Vector2 stored_velocity;
	/// <summary>
	/// This and stored_velocity hold the motion frozen by startChargeJump until releaseJump
	/// restores it.
	/// </summary>
	private float stored_angular_velocity;
	/// <summary>
	/// Time the charge began; chargeJump releases the jump 2 s after it.
	/// </summary>
	private float timer_check;
	
	private AudioSource audio_source;
	
	/// <summary>
	/// Cleared after the first ground contact, so only that contact plays a bounce sound.
	/// </summary>
	private bool bouncing = true;
	
	private GameObject[] proximity_array;
	
	// DOUBLE TAP
	
	private bool double_tap;
	/// <summary>
	/// Time of the last arrow tap, not a duration; it is compared against keytap_time_window.
	/// </summary>
	private float tap_time_window;
	/// <summary>
	/// Starts at 0, so the first tap can never match it and never dashes.
	/// </summary>
	private int tap_direction;
	public bool dashing;
	/// <summary>
	/// One second: this is both how long a dash and the tele effect last and the minimum gap
	/// between dashes.
	/// </summary>
	private float dash_cooldown = 1;
	public float dash_time;
	
	private float keytap_time_window = 0.2F;
	private int keytap_count;
	
	/// <summary>
	/// Reset on every physics step. With both arrows held, both pushes cancel, but right wins for
	/// the spin.
	/// </summary>
	private int moveHorizontal;
	
	private int countframes = 0;
	
	private float speed_ratio;
	
	private float current_speed;
	private float current_linear_speed;
	
	/// <summary>
	/// Cached in Awake for the per-step position reads.
	/// </summary>
	private Transform _transform;
	
	public virtual void Start()
	{
		// Every sound in this class plays through this AudioSource, so the SoundManager object
		// must exist when Start runs.
		audio_source = (AudioSource) GameObject.Find("SoundManager").GetComponent (typeof(AudioSource));
		
		variant = string.Empty;
		
		// The variant comes from today's month and day, checked once per start.
		System.DateTime current = System.DateTime.Today;
		if (current.Month == 10)
			variant = "_hallo";
		else if (current.Month == 11 && current.Day < 2)
			variant = "_hallo";
	}
	
	public virtual void Awake ()
	{
		_transform = transform;
	}
	
	public virtual void Update()
	{
		// If chargeJump has already released on its own, charging_jump is false, so the held and
		// key-up branches stop until the key is pressed again.
		if(Input.GetKeyDown(KeyCode.Space))
			startChargeJump();
		else if(Input.GetKey(KeyCode.Space) && charging_jump)
		{
			lock_jump = false;
			chargeJump();
		}
		else if(Input.GetKeyUp(KeyCode.Space) && charging_jump)
			releaseJump();
		
		if(Input.GetKeyDown(KeyCode.LeftArrow))
			tapDirection(-1);
		if(Input.GetKeyDown(KeyCode.RightArrow))
			tapDirection(1);
		
		// The dash, and with tele dash its effect, lasts until the cooldown has passed.
		if(dashing && Time.time - dash_time >= dash_cooldown)
			dashing = false;
		if(tele_fx.activeSelf && Time.time - tele_time >= dash_cooldown)
			tele_fx.SetActive(false);
		
		// spawnDeadMelon sets showingDeadMelon, so the broken melon appears only once even while
		// health stays at or below zero.
		if(health <= 0 && !showingDeadMelon)
		{
			spawnDeadMelon();
			renderer.enabled = false;
		}
	}
	
	public virtual void FixedUpdate()
	{
		moveHorizontal = 0;
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			moveHorizontal = -1;
			pushLeft();
		}
		if(Input.GetKey(KeyCode.RightArrow))
		{
			moveHorizontal = 1;
			pushRight();
		}
		
		// Both conditions must hold, so a melon that has not jumped never counts as descending.
		if(jumped && rigidbody2D.velocity.y < 0)
			descending = true;
		in_space = _transform.position.y > space_height;
		
		current_speed = in_space ? space_speed : speed;
		current_linear_speed = in_space ? space_linear_speed : linear_speed;
		
		// Held left turns the melon counter-clockwise, held right clockwise, and its sideways
		// speed stays within the current linear speed.
		if(moveHorizontal != 0)
		{
			rigidbody2D.angularVelocity = -moveHorizontal*current_speed;
			// With a linear speed of 5, an x velocity of 7 becomes 5 and -7 becomes -5; the
			// vertical speed is kept.
			rigidbody2D.velocity = new Vector2(Mathf.Clamp(rigidbody2D.velocity.x, -current_linear_speed, current_linear_speed), rigidbody2D.velocity.y);
		}
		
		// The Bar object is looked up by name on every step; the flag never goes back to false.
		if(_transform.position.y > GameObject.Find("Bar").transform.position.y)
			min_height_passed = true;
		
		// Skipping this while paused keeps the zero gravity set by startChargeJump for the whole
		// charge.
		if(!pause)
			manageGravity();
		manageReentry();
		manageMusic();
		manageIndications();
	}
	
	public virtual void pushLeft()
	{
		// This impulse is 18 times the fixed step, for example 0.36 at a 0.02 s step, and it is
		// added on each step the key is held. pushRight mirrors it.
		rigidbody2D.AddForce (new Vector2(-18*Time.fixedDeltaTime, 0), ForceMode2D.Impulse);		
	}
	
	public virtual void pushRight()
	{
		rigidbody2D.AddForce (new Vector2(18*Time.fixedDeltaTime, 0), ForceMode2D.Impulse);
	}
	
	public virtual void tapDirection(int direction)
	{
		// A second tap the same way within the tap window dashes, once the jump is made, the dash
		// skill is active and the last dash's cooldown has passed.
		if(direction == tap_direction && Time.time - tap_time_window <= keytap_time_window && jumped && Time.time - dash_time >= dash_cooldown && ((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).skills_active[3])
		{
			// This moves the transform directly, not through the rigidbody, so the melon jumps
			// dash_distance units sideways and keeps its velocity.
			_transform.position = _transform.position + new Vector3(direction*dash_distance, 0, 0);
			dashing = true;
			dash_time = Time.time;
			
			if(tele_dash)
			{
				tele_time = Time.time;
				tele_fx.SetActive(true);
			}
		}
		
		// Every tap, dash or not, becomes the reference for the next. Right at 3.00 s and again at
		// 3.15 s are 0.15 s apart, within 0.2 s, so the second tap dashes if the other conditions
		// hold.
		tap_direction = direction;
		tap_time_window = Time.time;
	}
	
	public virtual void startChargeJump()
	{	
		// Because jumped is never cleared here, only one charge is possible per run.
		if(!charging_jump && !jumped)
		{		
			charging_jump = true;
			pause = true;
		
			((Animator)((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).powerBar.GetComponent(typeof(Animator))).Play("powerbar");
			
			// The motion is saved, then zeroed with gravity off, so the melon hangs in place while
			// charging.
			stored_velocity = rigidbody2D.velocity;
			stored_angular_velocity = rigidbody2D.angularVelocity;
		
			rigidbody2D.velocity = new Vector2(0,0);
			rigidbody2D.angularVelocity = 0;
		
			rigidbody2D.gravityScale = 0;
		
			timer_check = Time.time;
		
			((FollowingCamera)GameObject.Find("Main Camera").GetComponent(typeof(FollowingCamera))).zooming_in = true;
		}
	}
	
	public virtual void chargeJump()
	{
		// For example, jump_scale 1 held for 1.5 s adds about 1.5 to the impulse.
		this.impulse += this.jump_scale*Time.deltaTime;
		
		// The auto-release after 2 s bounds each charge's gain to about 2 times jump_scale.
		if(Time.time - timer_check > 2)
			this.releaseJump ();
	}
	
	public virtual void releaseJump()
	{
		// With lock_jump set, release does nothing. Holding the jump clears it; the method sets
		// it again, so a second release does nothing.
		if(!lock_jump)
		{	
			this.charging_jump = false;
			
			((GameManager)GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).powerBar.SetActive(false);
	
			// Restores the frozen motion and normal gravity before the jump force is added on top.
			rigidbody2D.velocity = stored_velocity;
			rigidbody2D.angularVelocity = stored_angular_velocity;
		
			rigidbody2D.gravityScale = 1;	
		
			// This uses the default Force mode in one call: jump_force 500 and impulse 1.5 give an
			// upward force of 750.
			rigidbody2D.AddForce (new Vector2(0, this.jump_force*impulse));
				
			this.pause = false;
			this.lock_jump = true;
			this.jumped = true;
			
			// Hides the tele effect so it cannot carry into the jump.
			tele_fx.SetActive(false);
			
			audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/wiii"));
			
			((FollowingCamera)GameObject.Find("Main Camera").GetComponent(typeof(FollowingCamera))).zooming_in = false;
		}
	}
	
	public virtual void spawnDeadMelon()
	{
		this.showingDeadMelon = true;
		
		// The prefab is loaded from Resources on each call and placed at the melon's position and
		// rotation.
		GameObject deathMelon = (GameObject) Instantiate((GameObject) Resources.Load("Prefabs/BrokenMelon"), _transform.position, _transform.rotation);
		deathMelon.name = "BrokenMelon";
		
		// In space the broken melon takes the melon's x and y scale and keeps its own z.
		if(in_space)
		{
			Vector3 deathScale = deathMelon.transform.localScale;
			deathScale.x = _transform.localScale.x;
			deathScale.y = _transform.localScale.y;
			deathMelon.transform.localScale = deathScale;
		}
		
		// Children part1 to part8 each spin at three times the melon's angular velocity; for
		// example, 100 becomes 300.
		for (uint i = 1; i < 9; ++i)
		{
			((Rigidbody2D) deathMelon.transform.Find ("part" + i).GetComponent(typeof(Rigidbody2D))).angularVelocity = rigidbody2D.angularVelocity*3;
		}
	}
	
	public virtual void OnCollisionEnter2D(Collision2D other)
	{	
		if (!this.pause)
		{		
			// Before the speed test, a blackhole, or the moon or mir while the tele effect is
			// showing, costs 500 health regardless of speed or jump state.
			float _hardness;
			
			if(in_space)
				_hardness = space_hardness;
			else
				_hardness = hardness;
				
			//INSTA KILL ON BLACK HOLES
			if(other.gameObject.name == "blackhole" || (tele_fx.activeSelf && (other.gameObject.name == "moon" || other.gameObject.name == "mir")))
				health -= 500;
				
			
			// Speed is rounded before the test. With hardness 10, a vertical speed of -10.4 rounds
			// to 10 and does no damage, while -10.6 rounds to 11 and counts as a hard hit.
			if (other.gameObject.tag != "bed" && other.gameObject.tag != "bar" && Mathf.Abs(Mathf.Round(rigidbody2D.velocity.y)) > _hardness) 
			{
				// Hard hits only do damage after the jump. Any object not named below costs 500.
				if(jumped)
				{ 
					if(other.gameObject.name == "satellite" || other.gameObject.name == "mir" || other.gameObject.name == "pete")
					{
						health -= 50;
						audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/clang"), 0.5F);
					}
					else if(other.gameObject.name == "bird")
					{
						health -= 5;
						audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/birdkill"), 0.5F);
					
						((Animator)other.transform.Find("Bird").GetComponent(typeof(Animator))).Play("birdkill");
					
						// Feathers only appear when no variant is active.
						if(variant != "_hallo")
							other.transform.Find("plumas").gameObject.SetActive(true);
					}
					else if(other.gameObject.name == "juanlimon")
						audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/pof"), 0.5F);
					else if(other.gameObject.name == "asteroid")
					{
						health -= 50;
					
						if(Random.Range(0.0F, 1.0F) <= 0.5F) 
						{
							if (space_suit) 
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce"), 0.5F);
							else
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_4"));
						}
						else
						{
							if (space_suit) 
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce2"), 0.5F);
							else
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_2"));
						}
					}
					else if(other.gameObject.name == "moon")
					{
						health -= 75;	
					
						if(Random.Range(0.0F, 1.0F) <= 0.5F) 
						{
							if (space_suit) 
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce"), 0.5F);
							else
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_4"));
						}
						else
						{
							if (space_suit) 
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce2"), 0.5F);
							else
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_2"));
						}
					}
					else if(other.gameObject.name == "mars")
					{
						// Mars does no damage; it only sets the scene to load and shows the
						// loading group.
						GlobalManager.load_what = "mars_alt";
						((GlobalManager) GameObject.Find ("GloboMan").GetComponent(typeof(GlobalManager))).loading_group.SetActive(true);
					}
					else
						health -= 500;
				}
				
			}
			else
			{
				// Soft contacts only play sounds: a 50/50 pick of two bounce clips, with helmet
				// versions while the suit is on.
				if(other.gameObject.name == "moon" || other.gameObject.name == "asteroid")
				{
					if(Random.Range(0.0F, 1.0F) <= 0.5F) 
					{
						if (space_suit) 
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce"), 0.5F);
						else
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_4"));
					}
					else
					{
						if (space_suit) 
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce2"), 0.5F);
						else
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_2"));
					}
				}
				
				else if(other.gameObject.tag == "bed" && jumped)
					audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/pof"), 0.5F);
			}
			
			// The death check comes after all damage for this contact. showEndScreen reads
			// end_type, so it must be set before the call. Pausing, as a landing does, keeps later
			// contacts from ending the run again.
			if(health <= 0)
			{	
				pause = true;
				end_type = "Death";
				showEndScreen();
				audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/crock"));
				// The extra voice clip is only heard outside space.
				if(!in_space) 
					audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/ohh" + variant), 0.5F);
			}
			
			// The cast makes the division real: 75 of 100 gives 0.75, not integer 0.
			float life_ratio = (float) health/max_health;
			
			Vector3 life_scale = lifeBar.transform.Find("Life").localScale;
			life_scale.y = life_ratio;
			lifeBar.transform.Find("Life").localScale = life_scale;
			
			// The suit breaks once health drops to 200. For example, with max_health 300, a 50 hit
			// from 250 leaves 200 and breaks it, turning off skill 2 and saving that state.
			if(max_health > 200)
			{	
				if(health <= 200 && space_suit)
				{
					space_suit = false;
					
					((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).skills_active[2] = false;
				
					((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).saveSkills();
					
					((SpriteRenderer) this.GetComponent(typeof(SpriteRenderer))).sprite = (Sprite) Resources.Load ("Textures/melon" + variant, typeof(Sprite));
				
					// The helmet crack sound is used only without a variant.
					if(variant == string.Empty)
						audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_crack"));
					else
						audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/crock"));
				
					_transform.Find("BrokenHelmet").gameObject.SetActive(true);
				}
			}
			
			if(other.gameObject.tag == "ground")
			{
				// Only the first ground contact plays a sound.
				if(bouncing)
				{
					bouncing = false;
					
					if(Random.Range(0.0F, 1.0F) <= 0.5F) 
					{
						if (space_suit) 
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce"), 0.5F);
						else
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_4"));
					}
					else
					{
						if (space_suit) 
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/helmet_bounce2"), 0.5F);
						else
							audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/bounce_2"));
					}
				}
			}
			
			if(other.gameObject.tag == "bar")
				fault = true;
			
			// Stops the spin on touching the bed during the fall.
			if(other.gameObject.tag == "bed" && descending)
				rigidbody2D.angularVelocity = 0;
			
			if(descending)
			{
				// The vertical speed is rounded, as in the hardness test, so a settling speed such
				// as -0.2 counts as landed.
				if(Mathf.Round(rigidbody2D.velocity.y) == 0 && health > 0)
				{
					// This counts as a landing spot at height 0 or below, within 10 units of the
					// moon's centre, or within 15 of Mars.
					if(_transform.position.y <= 0 || (_transform.position-moon.transform.position).magnitude <= 10 || (_transform.position-mars.transform.position).magnitude <= 15)
					{
						pause = true;
						landed = true;
					
						//Moon or Mars
						if ((_transform.position-moon.transform.position).magnitude <= 10)
						{
							// The moon is checked first, so it wins if both are near. Landing
							// there unlocks and activates skill 2 and saves before the moon scene
							// loads.
							this.moon_landed = true;
						
							((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).skills_unlocked[2] = true;
							((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).skills_active[2] = true;
						
							((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).saveSkills();
						
							// Moon and Mars landings load a scene instead of calling
							// showEndScreen.
							GlobalManager.load_what = "moon";
							((GlobalManager) GameObject.Find ("GloboMan").GetComponent(typeof(GlobalManager))).loading_group.SetActive(true);
						}
						else if ((_transform.position-mars.transform.position).magnitude <= 15)
						{
							GlobalManager.load_what = "mars";
							((GlobalManager) GameObject.Find ("GloboMan").GetComponent(typeof(GlobalManager))).loading_group.SetActive(true);
						}
						else
						{
							//Standard
							if (fault)
							{
								// Touching a bar anywhere in the run makes the landing a Fault,
								// even if the height was passed.
								this.end_type = "Fault";
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/ohh" + variant), 0.5F);
							}
							else if (!fault && !fail && this.min_height_passed)
							{
								// Success needs no fault flag, no fail flag, and the Bar height
								// passed.
								success = true;
								
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/wehe" + variant), 0.5F);
								
								// This records in PlayerPrefs that a run has succeeded.
								PlayerPrefs.SetInt("saved_tutor", 1);
								PlayerPrefs.Save ();
								
								this.end_type = "Success";
								
								((GameManager)GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).medal_count += 1;
								((GameManager)GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).saveScore();
							}
							else
							{
								this.end_type = "Fail";
								audio_source.PlayOneShot((AudioClip) Resources.Load ("Sounds/ohh" + variant), 0.5F);
							}

							// Only standard landings reach the end screen from here.
							this.showEndScreen ();
						}
					}
				}
			}
		}
	}//OnCollisionEnter
	
	public virtual void showEndScreen ()
	{
		// The New Record text appears only on Success when GameManager reports a new record.
		if(((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).new_record && success)
			((TextMesh) GameObject.Find ("NewRecord_text").GetComponent(typeof(TextMesh))).text = "New Record!";
		
		((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).showAds ();
		((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).resetButton.SetActive(false);
		((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).endScreen.SetActive(true);
		((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).endScreen.transform.Find(this.end_type).gameObject.SetActive(true);
		((TextMesh) ((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).endScreen.transform.Find(this.end_type).transform.Find("Height").gameObject.GetComponent(typeof(TextMesh))).text = ((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).current_best_height_text;				//BEST HEIGHT VISUAL
		
		((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).unlockSkills();
		
		// The scan runs after unlockSkills, so skills unlocked by this run count.
		bool anyUnlocked = false;
		
		// Checks skill slots 0 to 8; GameManager's two skill arrays need at least 9 entries.
		for (uint i = 0; i < 9; ++i)
		{
			if(((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).skills_unlocked[i] && !((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).skills_active[i])
			{
				anyUnlocked = true;
				break;
			}
		}
		
		// SkillsGlow lights up when any skill is unlocked but not active.
		if(anyUnlocked)
			((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).endScreen.transform.Find(this.end_type).transform.Find ("SkillsGlow").gameObject.renderer.enabled = true;
		else
			((GameManager) GameObject.Find ("GameManager").GetComponent(typeof(GameManager))).endScreen.transform.Find(this.end_type).transform.Find ("SkillsGlow").gameObject.renderer.enabled = false;
	}

	public virtual void manageReentry ()
	{
		// Below a height of 70, effects are off and time runs at normal speed, whatever the speed.
		if(_transform.position.y <= 70)
		{
			reentry_fx.SetActive(false);
			Time.timeScale = 1;
		}
		else if(_transform.position.y < 120 && descending)
		{
			// Between 70 and 120 while falling, with hardness 10, a vertical speed of -25 shows
			// the reentry effect, resets its rotation and halves game time for the whole scene.
			if(Mathf.Abs(Mathf.Round(rigidbody2D.velocity.y)) > hardness) 
			{
				reentry_fx.transform.rotation = Quaternion.identity;
				reentry_fx.SetActive(true);
				Time.timeScale = 0.5f;
			}
			else
			{
				reentry_fx.SetActive(false);
				Time.timeScale = 1;
			}
		}
		else
		{
			reentry_fx.SetActive(false);
			Time.timeScale = 1;
		}
	}
	
	public virtual void manageMusic ()
	{
		// The music only changes while the melon is rising or has not jumped; falling keeps
		// whatever mix is current.
		if(!descending)
		{
			// At or below height 1, only Music1 plays, at 0.5.
			if(_transform.position.y <= 1)
			{
				GameObject.Find ("Music1").audio.volume = 0.5F;
				GameObject.Find ("Music2").audio.volume = 0;
				GameObject.Find ("Music3").audio.volume = 0;
				GameObject.Find ("Music4").audio.volume = 0;
			}
			else
			{
				if(_transform.position.y > 1 && _transform.position.y <= 90)
				{
					// Lerp with t = 1 returns its end value, so this sets Music1 to 0 and Music2
					// to 0.5 at once.
					GameObject.Find ("Music1").audio.volume = Mathf.Lerp(0.5F, 0F, 1F);
					GameObject.Find ("Music2").audio.volume = Mathf.Lerp(0F, 0.5F, 1F);
				}
				else
				{
					if(_transform.position.y > 90 && _transform.position.y <= 500)
					{
						// Between 90 and 500, Music2 fades down and Music3 fades up by deltaTime
						// on each call. Called from FixedUpdate, that is the fixed step, so a full
						// 0.5 fade takes about 0.5 s of game time.
						if(GameObject.Find ("Music2").audio.volume > 0)
							GameObject.Find ("Music2").audio.volume = GameObject.Find ("Music2").audio.volume - Time.deltaTime;
						
						if(GameObject.Find ("Music3").audio.volume < 0.5f)
							GameObject.Find ("Music3").audio.volume = GameObject.Find ("Music3").audio.volume + Time.deltaTime;
					}
					else
					{
						if(_transform.position.y > 500)
						{
							// Above 500, Music3 is set to 0 and Music4 to 0.5 at once; Music1 and
							// Music2 are left as they are.
							GameObject.Find ("Music3").audio.volume = Mathf.Lerp(0.5F, 0F, 1F);
							GameObject.Find ("Music4").audio.volume = Mathf.Lerp(0F, 0.5F, 1F);
						}
					}
				}
			}
		}
	}
	
	public virtual void manageGravity ()
	{
		// Low gravity only applies while rising in space; falling, even in space, restores full
		// gravity.
		if(in_space && !descending)
		{	
			// With the default space_gravity of 0.1, the scale above 2000 is 0.5.
			if(_transform.position.y > 2000)
			{
				rigidbody2D.gravityScale = space_gravity*5;
			}
			else
			{
				rigidbody2D.gravityScale = space_gravity;
			}
		}
		else
		{
			rigidbody2D.gravityScale = 1;
		}
	}
	
	public virtual void manageIndications()
	{	
		// Both vectors stay zero until the jump, and the radar below only runs after it.
		Vector3 melon_pos = new Vector3();
		Vector3 bed_pos = new Vector3();
		if (this.jumped)
		{
			melon_pos = _transform.position;
			bed_pos = GameObject.Find ("Bed").transform.position;
			
			// The bed group appears after the jump, but its arrow only shows while falling above
			// height 5.
			this.indicator_bed_group.SetActive(true);
		
			if (this.descending)
			{	
				if (this._transform.position.y > 5)
				{
					this.indicator_bed_group.transform.Find("indicator_bed").gameObject.SetActive(true);
					
					// Atan2 gives the direction to the bed in radians; times Rad2Deg turns it into
					// degrees, and +90 rotates it so the arrow points that way. Example: bed
					// straight below gives -90 + 90 = 0 degrees.
					float angle = Mathf.Atan2(bed_pos.y - melon_pos.y, bed_pos.x - melon_pos.x) * Mathf.Rad2Deg + 90;				
					
					// Only z is replaced; x and y are copied from the arrow's current rotation.
					Quaternion bed_rotation = this.indicator_bed_group.transform.Find("indicator_bed").gameObject.transform.rotation;
					Vector3 bed_euler = bed_rotation.eulerAngles;
					bed_euler.z = angle;
					bed_rotation.eulerAngles = bed_euler;
					this.indicator_bed_group.transform.Find("indicator_bed").gameObject.transform.rotation = bed_rotation;					//ROTAÇÃO BED INDICATION
				}
				else
					this.indicator_bed_group.transform.Find("indicator_bed").gameObject.SetActive(false);
			}
			else
				this.indicator_bed_group.transform.Find("indicator_bed").gameObject.SetActive(false);
		}
		else
			this.indicator_bed_group.SetActive(false);
		
		
		// The radar needs GameManager's radar_sense and a jump; otherwise the whole group is
		// hidden.
		if(((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).radar_sense)
		{
			if(this.jumped)
			{
				this.indicator_group.SetActive(true);
			
				uint count = 0;
			
				// A new five-slot array is filled on every step from the tagged obstacles, in the
				// order FindGameObjectsWithTag returns them, and the search stops at five.
				this.proximity_array = new GameObject[5];
			
				foreach (GameObject each_object in GameObject.FindGameObjectsWithTag("obstacle"))
				{
					float magnitude = (each_object.transform.position-melon_pos).magnitude;
			
					if(each_object.name == "moon")
					{	
						// Every target must be farther than 10. With radar_range 25, the moon
						// shows between 10 and 50, Mars between 10 and 75, and other obstacles
						// between 10 and 25, with birds excluded.
						if(magnitude < radar_range*2.0F && magnitude > 10.0F)
						{
							if(count < 5)
							{
								this.proximity_array[count] = each_object;
								count++;
							}
							else
							{
								break;
							}
						}
					}
					else if(each_object.name == "mars")
					{
						if(magnitude < radar_range*3.0F && magnitude > 10.0F)
						{
							if(count < 5)
							{
								this.proximity_array[count] = each_object;
								count++;
							}
							else
							{
								break;
							}
						}
					}
					else
					{	
						if(magnitude < radar_range && magnitude > 10.0F && each_object.name != "bird")
						{
							if(count < 5)
							{
								this.proximity_array[count] = each_object;
								count++;
							}
							else
							{
								break;
							}
						}
					}
				}
			
				// Children indicator_0 to indicator_4 match the array slots; each found target
				// gets an arrow at the same Atan2 angle as the bed arrow.
				for (uint i = 0; i < count; ++i)
				{
					this.indicator_group.transform.Find("indicator_" + i).gameObject.SetActive(true);
					
					float angle = Mathf.Atan2(proximity_array[i].transform.position.y - melon_pos.y, proximity_array[i].transform.position.x - melon_pos.x) * Mathf.Rad2Deg + 90;				
					
					Quaternion indicator_rotation = this.indicator_group.transform.Find("indicator_" + i).gameObject.transform.rotation;
					Vector3 indicator_euler = indicator_rotation.eulerAngles;
					indicator_euler.z = angle;
					indicator_rotation.eulerAngles = indicator_euler;
					this.indicator_group.transform.Find("indicator_" + i).gameObject.transform.rotation = indicator_rotation;					//ROTAÇÃO DEFAULT INDICATION
					// The icon's world rotation is reset after the arrow turns, so it stays
					// upright.
					this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").gameObject.transform.rotation = Quaternion.identity;	//ROTAÇÃO REVERSA DO ÍCONE
					
					// Each slot shows exactly one of five icons: moon, mars, juan, bhole, or
					// warning for any other obstacle.
					if(proximity_array[i].name == "moon")
					{
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("moon").gameObject.SetActive(true);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("mars").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("juan").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("bhole").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("warning").gameObject.SetActive(false);
					}
					else if(proximity_array[i].name == "mars")
					{
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("moon").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("mars").gameObject.SetActive(true);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("juan").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("bhole").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("warning").gameObject.SetActive(false);
					}
					else if(proximity_array[i].name == "juanlimon")
					{
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("moon").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("mars").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("juan").gameObject.SetActive(true);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("bhole").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("warning").gameObject.SetActive(false);
					}
					else if(proximity_array[i].name == "blackhole")
					{
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("moon").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("mars").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("juan").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("bhole").gameObject.SetActive(true);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("warning").gameObject.SetActive(false);
					}
					else
					{						
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("moon").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("mars").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("juan").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("bhole").gameObject.SetActive(false);
						this.indicator_group.transform.Find("indicator_" + i).transform.Find ("indicator").Find("icons").Find("warning").gameObject.SetActive(true);
					}
				}
			
				// Slots beyond the number found are hidden so old arrows do not linger.
				for (uint i = count; i < 5; ++i)
				{
					this.indicator_group.transform.Find("indicator_" + i).gameObject.SetActive(false);
				}
			}
			else
			{
				this.indicator_group.SetActive(false);
			}
		}
		else
		{
			this.indicator_group.SetActive(false);
		}
	}
}
