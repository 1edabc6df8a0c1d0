/*
 * Moves the camera every frame toward a target height that depends on the current CameraState,
 * always by Vector3.SmoothDamp with one shared velocity. In the GAME state, once the camera has
 * come down, it follows the campfire manager's state: it pans to the next campfire, pans back to
 * the rear living character, or rises to the campfire view. When a pan ends, a callback is stored
 * in nextFrameAction and runs in the following frame's Update, so the session hears about it one
 * frame after the camera settles. LateUpdate does nothing until character metadata is initialised.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private Transform _transform;

    /// <summary>
    /// Shared by every SmoothDamp call, which reads and writes it by ref, so any speed left over
    /// carries into the next state's movement. Start seeds it with a small x component.
    /// </summary>
    Vector3 velocity;
    public float smoothTime = 0.5f;

    public enum CameraState
    {
        TOWN,
        WORLD_MAP,
        GAME,
        BUILDING,
        CASTLE,
        MINES
    };
    private CameraState currentState;
    readonly float CAMERA_MOVE_SPEED = 2.0f;

    private Vector3 defaultPosition;

    private const float X_PADDING = 0.4f;
    /// <summary>
    /// Half the screen width in world units, minus X_PADDING. Adding it to the rear character's x
    /// puts that character just inside the left edge. For example, with a 10-unit-wide view the
    /// offset is 5 - 0.4 = 4.6, so a character at x=2 gives a camera x of 6.6 and a left edge at
    /// 1.6.
    /// </summary>
    private float screenXOffset;

    Transform myTransform
    {
        get
        {
            // The transform lookup is cached on first access and then reused.
            return _transform ?? (_transform = transform);
        }
    }

    private void Start()
    {
        // Reset later restores this position.
        defaultPosition = gameObject.transform.position;
        velocity = new Vector3(0.1f, 0.0f, 0.0f);

        // Calculated once from Camera.main at Start, so the offset keeps the screen size Start
        // saw.
        CalcWorldDistanceOffset();
    }

    public void SetCameraState( CameraState state)
    {
        currentState = state;
    }

    private void SnapToPlayers()
    {
        // Only x changes; y and z stay where they are.
        myTransform.position = myTransform.position.CopyWithX(CharacterXPos());
    }

    private float CharacterXPos()
    {
        AnimatedCharacter rearCharacter = PartyController.instance.GetRearAliveCharacter();
        return rearCharacter.transform.position.x + screenXOffset;
    }

    private void CalcWorldDistanceOffset()
    {
        // Screen.width/2 is integer division, so odd pixel widths round down.
        Vector3 worldMiddle = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width/2, Screen.height/2));
        Vector3 worldLeft = Camera.main.ScreenToWorldPoint(new Vector2(0, Screen.height/2));
        screenXOffset = worldMiddle.x - worldLeft.x;
        screenXOffset -= X_PADDING;
    }

    private Action nextFrameAction;
    private bool fromTownTransition;

    private void Update()
    {
        //Action pending for the next frame after the camera is in position (skip frame gets around currently rendered frame)
        if( nextFrameAction != null)
        {
            nextFrameAction();
            nextFrameAction = null;
        }
    }
    
    private void LateUpdate()
    {
        if( !CharacterManager.instance.IsMetaDataInitialised)
        {
            //Metadata not loaded, initial actions will not be valid.
            return;
        }
        switch( currentState)
        {
            case CameraState.TOWN:
                // The band from 1.4 to 1.6 around the 1.5 target stops damping once the camera is
                // close enough.
                if( myTransform.position.y > 1.6f || myTransform.position.y < 1.4f)
                {
                    myTransform.position = Vector3.SmoothDamp( myTransform.position,
                        new Vector3(myTransform.position.x, 1.5f, myTransform.position.z), ref velocity, smoothTime);
                }
                break;
            case CameraState.WORLD_MAP:
                // Damps toward y=11 whenever y is below 11.1.
                if(myTransform.position.y - 11.0f < 0.1f)
                {
                    myTransform.position = Vector3.SmoothDamp( myTransform.position,
                        new Vector3(myTransform.position.x, 11.0f, myTransform.position.z), ref velocity, smoothTime);
                }
                break;
            case CameraState.MINES:
                if( myTransform.position.y > -10f)
                {
                    myTransform.position = Vector3.SmoothDamp( myTransform.position,
                        new Vector3(myTransform.position.x, -10f, myTransform.position.z), ref velocity, smoothTime);
                }
                break;
            case CameraState.GAME:
                // The camera damps toward 0.9 but hands over to the campfire logic once it is at
                // or below 1.0. fromTownTransition records that a descent happened, so the default
                // branch later eases sideways instead of snapping.
                if( myTransform.position.y > 1.0f)
                {
                    //Moving camera down to game
                    myTransform.position = Vector3.SmoothDamp( myTransform.position,
                        new Vector3(myTransform.position.x, 0.9f, myTransform.position.z), ref velocity, smoothTime);
                    fromTownTransition = true;
                }
                else
                {
                    //Camera at position
                    switch( SessionManager.instance.campfireManager.currentState)
                    {
                        case CampfireManager.State.APPROACHING:
                            //Move towards player
                            float campfirePos = SessionManager.instance.campfireManager.nextCampfirePos;
                            // Example with the campfire at x=20: a camera at 12 (gap 8) snaps to
                            // the players; a camera at 17 (gap 3) damps toward 20; a camera at
                            // 19.95 (gap 0.05) queues ReachedTown.
                            if( campfirePos - this.transform.position.x > 5f)
                            {
                                //Campfire is outside of screen: snap to the players
                                SnapToPlayers();
                            }
                            else if( campfirePos - this.transform.position.x > 0.1f)
                            {
                                myTransform.position = Vector3.SmoothDamp( myTransform.position,
                                    new Vector3(campfirePos, myTransform.position.y, myTransform.position.z), ref velocity, smoothTime);
                            }
                            else
                            {
                                // This is queued again on every frame the camera stays within
                                // range, and each new action replaces the previous one.
                                nextFrameAction = () => SessionManager.instance.ReachedTown(false);
                            }
                            break;
                        case CampfireManager.State.LEAVING:
                            //Move to players
                            if( CharacterXPos() - myTransform.position.x > 0.1f)
                            {
                                myTransform.position = Vector3.SmoothDamp( myTransform.position,
                                    new Vector3(CharacterXPos(), 0.9f, gameObject.transform.position.z), ref velocity, smoothTime);
                            }
                            else
                            {
                                nextFrameAction = () => SessionManager.instance.campfireManager.LeftCampfire();
                            }
                            break;
                        case CampfireManager.State.SETTING_TO_CAMPFIRE:
                            //Camera has finished animating to campfire
                            if( gameObject.transform.position.y - 1.5f < 0.1f)
                            {
                                gameObject.transform.position = Vector3.SmoothDamp( gameObject.transform.position,
                                    new Vector3(gameObject.transform.position.x, 1.5f, gameObject.transform.position.z), ref velocity, smoothTime);
                                nextFrameAction = () => SessionManager.instance.campfireManager.AtCampfire();
                            }
                            break;

                        case CampfireManager.State.AT_CAMPFIRE:
                            // Hands control to TOWN, which keeps y between 1.4 and 1.6.
                            currentState = CameraState.TOWN;
                            break;
                        default:
                            //Regular - snap to player
                            if( fromTownTransition && CharacterXPos() - myTransform.position.x > 0.1f)
                            {
                                myTransform.position = Vector3.SmoothDamp(myTransform.position, new Vector3(CharacterXPos(), myTransform.position.y, myTransform.position.z), ref velocity, smoothTime * 1.5f);
                            }
                            else
                            {
                                fromTownTransition = false;
                                SnapToPlayers();
                            }
                            break;
                    }
                }
                break;
            case CameraState.BUILDING:
                if(myTransform.position.y < 2.43f)
                {
                    myTransform.position = Vector3.SmoothDamp( myTransform.position,
                        new Vector3(myTransform.position.x, 2.43f, myTransform.position.z), ref velocity, smoothTime);
                }
                break;
            case CameraState.CASTLE:
                if(myTransform.position.y < 3.48f)
                {
                    myTransform.position = Vector3.SmoothDamp( myTransform.position,
                        new Vector3(myTransform.position.x, 3.48f, myTransform.position.z), ref velocity, smoothTime);
                }
                break;
                
            default:
                // Thrown for any CameraState value that has no case here.
                throw new ArgumentOutOfRangeException();
        }
    }

    public void Reset()
    {
        // Only the position is restored; velocity and currentState keep their values.
        gameObject.transform.position = defaultPosition;
    }
}
