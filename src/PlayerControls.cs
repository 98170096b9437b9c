/*
 * Drives one player: physics movement and jumping in FixedUpdate, and grabbing, rotating and
 * throwing blocks in Update, all gated by alive. SetupPlayer must run first, since it caches the
 * components, the model's starting scale and the per-player input names that the other methods
 * read. The collision callbacks track ground contact in falling, and jumpDelay briefly blocks
 * landing after a jump. A held block is parented to the player with its physics off until it is
 * released. Kill and FireballHit end a life and post PlayerLost.
 */
using UnityEngine;

public class PlayerControls : MonoBehaviour 
{
    public int platformLayer;
    public int grabbableLayer;
    public int ignoreBlockLayer;
    public float horizontalSpeed;
    public float jumpSpeed;
    public Vector2 throwForce;
    public Vector3 footOffset = Vector3.zero;
    public Vector3 grabOffset = Vector3.zero;
    public Vector3 pieceOffset = Vector3.zero;
    public float grabReach = 0.3f;
    public int playerNumber;
    public Transform model = null;

    private Animator animatorRef;
    private Collider2D colliderRef;
    private Rigidbody2D rigidRef;
    private bool falling = false;
    private bool jumpDelay = false;
    private Transform transformRef;
    private Transform piece = null;
    private Vector2 velocity = Vector2.zero;
    private bool facingRight = true;
    private Vector3 originalScale;
    private Vector3 piecePickupScale = Vector3.zero;
    private Vector3 pieceTargetRotation = Vector3.zero;
    private Vector3 pieceTargetScale;

    private string horizontalMapping;
    public string jumpMapping;
    private string grabMapping;
    private string rotateMapping;

    private SoundManager soundManager;

    private bool alive = false;
    private bool rotated = false;

    /// <summary>
    /// Leaves the player inert (alive false) until StartPlaying; for playerNumber 2 the inputs read
    /// are Horizontal_2, Jump_2, Grab_2 and Rotate_2.
    /// </summary>
    public void SetupPlayer(int playerNumber, Vector3 position, SoundManager soundManager)
    {
        alive = false;
        animatorRef = GetComponent<Animator>();
        colliderRef = collider2D;
        rigidRef = rigidbody2D;
        transformRef = transform;

        originalScale = model.localScale;

        transformRef.position = position;

        this.playerNumber = playerNumber;

        horizontalMapping = "Horizontal_" + playerNumber;
        jumpMapping = "Jump_" + playerNumber;
        grabMapping = "Grab_" + playerNumber;
        rotateMapping = "Rotate_" + playerNumber;

        this.soundManager = soundManager;

    }

    public void StartPlaying()
    {
        alive = true;
    }

    /// <summary>
    /// True when one of the contacts on this player's own collider pushes it up, so walls and
    /// ceilings are no ground.
    /// </summary>
    private bool IsFoot(Collision2D collision)
    {
        for (int i = 0; i < collision.contacts.Length; i++)
        {
            if (collision.contacts[i].otherCollider == colliderRef && collision.contacts[i].normal.y > 0.0f)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Landing is ignored during jumpDelay: the ground still touched right after the impulse would
    /// otherwise clear falling, and UpdateMovement would then cap the rising speed to 5.
    /// </summary>
    void OnCollisionStay2D(Collision2D collision)
    {
        if (!jumpDelay)
        {
            if (falling && IsFoot(collision))
            {
                falling = false;
                animatorRef.SetBool("IsFalling", falling);
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (!falling)
        {
            // An ending contact holds no contact points, so any ending contact starts a fall; ground
            // still touched ends it again in OnCollisionStay2D.
            if (!IsFoot(collision))
            {
                falling = true;
                animatorRef.SetBool("IsFalling", falling);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {

        if (!jumpDelay)
        {
            if (IsFoot(collision))
            {
                falling = false;
                animatorRef.SetBool("IsFalling", falling);
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke in CheckJumping, so renaming it would leave jumpDelay set.
    /// </summary>
    void FinishJumpDelay()
    {
        jumpDelay = false;
    }

    void UpdateMovement()
    {
        velocity = rigidRef.velocity;

        velocity.x = Input.GetAxis(horizontalMapping) * horizontalSpeed;

        animatorRef.SetBool("IsMoving", velocity.x != 0.0f);

        // Only upward speed is capped, at 5 while grounded and 15 in the air; downward speed
        // passes unchanged.
        if (!falling && velocity.y > 5.0f)
        {
            velocity.y = 5.0f;
        }
        else if(velocity.y > 15.0f)
        {
            velocity.y = 15.0f;
        }

        // Force that reaches the target velocity in one physics step: with mass 2, fixedDeltaTime
        // 0.02 and x going from 0 to 3, the force is 3*2/0.02 = 300, and 300*0.02/2 gives back the
        // change of 3.
        rigidRef.AddForce((velocity - rigidRef.velocity) * rigidRef.mass / Time.fixedDeltaTime);

        UpdateFacing(velocity);
    }

    void CheckJumping()
    {
        //Jump
        if (Input.GetButton(jumpMapping) && !falling)
        {
            rigidRef.AddForce(new Vector2(0.0f, jumpSpeed), ForceMode2D.Impulse);
            jumpDelay = true;
            // falling is set before UpdateMovement runs in this step, so the grounded cap of 5
            // does not clip the jump.
            falling = true;

            animatorRef.SetBool("IsFalling", falling);
            animatorRef.SetTrigger("Jump");

            Invoke("FinishJumpDelay", 0.05f);

            soundManager.PlayJump();
        }
    }

    void CheckGrabPiece()
    {
        //Grab block
        if (Input.GetButtonDown(grabMapping))
        {
            //Holding block check
            if (piece == null)
            {
                Vector2 origin = transformRef.position;
                origin.x += (facingRight) ? grabOffset.x : -grabOffset.x;
                origin.y +=  grabOffset.y; 

                Vector2 dir = (facingRight) ? new Vector2(1.0f, 0.0f) : new Vector2(-1.0f, 0.0f);

                // Only the grabbable layer is hit, so a held block on ignoreBlockLayer is skipped;
                // layer 8, for example, gives mask 256.
                int mask = 1 << grabbableLayer;

                RaycastHit2D hit = Physics2D.Raycast(origin, dir, grabReach, mask);

                //Fallback to downwards check
                if (!hit)
                {
                    // A second ray 0.6 lower reaches blocks that sit below the first ray.
                    origin.y -= 0.6f;
                    hit = Physics2D.Raycast(origin, dir, grabReach, mask);
                }

                if (hit)
                {
                    GrabPiece(hit);
                }

            }
            else
            {
                ReleasePiece();
            }


        }
    }

    void GrabPiece(RaycastHit2D hit)
    {
        piece = hit.transform;

        // Moved off the grabbable layer while held; ReleasePiece restores it.
        piece.gameObject.layer = ignoreBlockLayer;

        Vector2 pos = Vector3.zero;
        pos.x += (facingRight) ? pieceOffset.x : -pieceOffset.x;
        pos.y = pieceOffset.y;

        piece.position = pos;

        // Trigger and kinematic so the block follows the player without collision response or
        // physics forces.
        piece.collider2D.isTrigger = true;
        piece.rigidbody2D.isKinematic = true;

        piece.parent = transformRef;
        piece.localPosition = pos;

        piecePickupScale = transformRef.localScale; 

        pieceTargetRotation = piece.localEulerAngles;

        // Snaps to the nearest quarter turn: 130 gives 1.44, rounded to 1, so 90; 140 gives 1.56,
        // so 180.
        pieceTargetRotation.z = Mathf.Round(pieceTargetRotation.z / 90.0f) * 90.0f;

        piece.eulerAngles = pieceTargetRotation;


        animatorRef.SetBool("HasBlock", true);
    }

    void ReleasePiece()
    {
        if (piece != null)
        {
            rotated = false;
            piece.rigidbody2D.isKinematic = false;
            piece.collider2D.isTrigger = false;

            Vector2 throwDir = throwForce;

            if (!facingRight)
            {
                throwDir.x *= -1.0f;
            }

            piece.parent = null;

            // The thrown block starts with the player's velocity and then gets throwForce as an
            // impulse, its x mirrored when facing left.
            piece.rigidbody2D.velocity = rigidRef.velocity;
            piece.rigidbody2D.AddForce(throwDir, ForceMode2D.Impulse);
            piece.gameObject.layer = grabbableLayer;
            piece = null;

            animatorRef.SetBool("HasBlock", false);

            soundManager.PlayThrow();
        }
    }

    void RotatePiece()
    {
        if (piece != null)
        {
            //Hold block rotation
            if (Input.GetButtonDown(rotateMapping))
            {
                rotated = true;

                // Each press adds a quarter turn to the stored target; the else branch puts the
                // block back on that target and at the mirrored hold offset whenever its rotation
                // differs.
                pieceTargetRotation.z += 90.0f;

                piece.eulerAngles = pieceTargetRotation;
            }
            else if(piece.eulerAngles != pieceTargetRotation)
            {
                piece.eulerAngles = pieceTargetRotation;
                piece.localPosition = new Vector3((facingRight) ? pieceOffset.x : -pieceOffset.x, pieceOffset.y, pieceOffset.z);
            }

        }
    }

    void Update()
    {
        // Button presses are read here because GetButtonDown is true only for the frame of the
        // press; physics work stays in FixedUpdate.
        if (alive)
        {
            CheckGrabPiece();
            RotatePiece();
        }
    }

    void FixedUpdate () 
    {
        if (alive)
        {
            CheckJumping();
            UpdateMovement();
        }
    }

    void UpdateFacing(Vector2 velocity)
    {
        Vector3 scale = model.localScale;

        // Facing changes only on nonzero horizontal velocity, so a still player keeps its last
        // direction; only the model's x scale flips, the player transform is untouched.
        if(velocity.x > 0.0f && !facingRight)
        {
            facingRight = true;
            scale.x = originalScale.x;
            
            model.localScale = scale;
        }
        else if(velocity.x < 0.0f && facingRight)
        {
            facingRight = false;
            scale.x = -originalScale.x;

            model.localScale = scale;
        }

    }

    public void FireballHit()
    {
        // A held block absorbs the hit: it is thrown and the player survives.
        if (piece != null)
        {
            ReleasePiece();
        }
        else
        {
            Kill();
        }
    }

    public void Kill()
    {
        soundManager.PlayDeath();
        // Released before deactivation, as a block still parented would be deactivated with the
        // player.
        ReleasePiece();
        alive = false;
        // PlayerManager's PlayerListener moves this player from the active to the inactive list on
        // this event.
        EventDispatcher<PlayerControls>.Post(this, GameEvent.PlayerLost);
        gameObject.SetActive(false);
    }
}
