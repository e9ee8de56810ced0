/*
 * Moves one character by letting exactly one of four sub-controllers (manual, path, precise path,
 * turn) write a raw visual state each frame, which is then smoothed and copied into the animator
 * commands. Move type and maximum speed are resolved from override tables keyed by priority
 * (Action before Sequence before Region before Context). Those tables are filled by callers, by
 * trigger regions and by the static context hook. Each movement request aborts the active
 * controller, hands its ConstrainToNavMeshFactor to the new one, and stores a completion callback.
 * ExecuteCallback fires that callback, publishes a tagged completion message and clears persisted
 * movement. Start must run before the movement methods or CurrentMaxSpeed are used, since it
 * creates the sub-controllers.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Continuous;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Enums;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    public class CharacterMovementController : MonoBehaviour
    {
        public enum ControllerType
        {
            Player,
            AI
        }

        /// <summary>
        /// The resolvers iterate Enum.GetValues, which returns values sorted by numeric value, so
        /// declaration order is the precedence order: the first priority found in a table wins.
        /// </summary>
        public enum OverridePriority
        {
            // Highest priority
            Action,
            Sequence,
            Region,
            Context
            // Lowest priority
        }

        /// <summary>
        /// Invoked once per movement with Complete when the controller finishes, Abort when
        /// replaced or stopped, or Error when no usable path exists.
        /// </summary>
        public delegate void MovementCompleteCallback( MovementResult result );

        /// <summary>
        /// Registry of all live controllers: each adds itself in Start and removes itself in
        /// OnDestroy.
        /// </summary>
        public static HashSet<CharacterMovementController> _currentMovementControllers = new HashSet<CharacterMovementController>();

        /// <summary>
        /// Serves as path node tolerance, as the horizontal distance beyond which the character
        /// counts as off the navmesh, tenfold (2 units) as the NavMesh sampling radius, and as the
        /// per-frame default blend duration.
        /// </summary>
        private const float OUTSIDE_NAVMESH_THRESHOLD = 0.2f;
        /// <summary>
        /// Bounds in seconds for the random wait before a player idle variation plays.
        /// </summary>
        private const float IDLE_DELAY_MIN = 10;
        private const float IDLE_DELAY_MAX = 20;
        private Animator _animator;
        private CharacterAnimatorController _animatorCtrl;
        /// <summary>
        /// _state is the raw target written by the active controller; _smoother derives _continuous
        /// from it, and only _continuous reaches the animator.
        /// </summary>
        private CharacterVisualState _state = new CharacterVisualState();
        private ContinuousCharacterState _smoother;
        private CharacterVisualState _continuous = new CharacterVisualState();

        /// <summary>
        /// A priority missing from either table means no override at that level; a present entry
        /// hides all lower priorities.
        /// </summary>
        private Dictionary<OverridePriority, MoveType> _moveTypeOverrides = new Dictionary<OverridePriority, MoveType>();
        private Dictionary<OverridePriority, float>    _maxSpeedOverrides = new Dictionary<OverridePriority, float>();

        private ManualMovementController   _manualMovement;
        private PathMovementController     _pathMovement;
        private AccuratePathMovementController _precisePathMovement;
        private TurnMovementController     _turnMovement;
       
        /// <summary>
        /// At most one sub-controller runs at a time; null means no movement, and
        /// UpdateMovementController then zeroes the raw state.
        /// </summary>
        private IMovementController        _activeMovementController;
        private MovementCompleteCallback   _callback;

        /// <summary>
        /// Set only by the precise MoveTo; when non-empty, ExecuteCallback publishes a
        /// MovementCompleteMessage with it and then clears it.
        /// </summary>
        private string  _currentTag;
        private float   _obstacleRadius;
        public float ObstacleRadius
        {
            get { return _obstacleRadius; }

            // The value -1 resets the radius to DefaultObstacleRadius, e.g. -1 gives 0.5 with the
            // default field value; any other value is stored as is.
            set
            {
                if ( -1 == value )
                {
                    _obstacleRadius = DefaultObstacleRadius;
                }
                else
                {
                    _obstacleRadius = value;
                }
            }
        }

        private IMessageBus _messageBus;

        /// <summary>
        /// Whether the Animator has the isRunning, isSneaking and isCrawling parameters, scanned
        /// once in Start so the move type setter never sets a missing bool.
        /// </summary>
        private bool    _canRun;
        private bool    _canSneak;
        private bool    _canCrawl;

        private float _currentMaxSpeed;
        public float CurrentMaxSpeed
        {
            get { return _currentMaxSpeed; }

            // Forwards the normalized limit to all four sub-controllers so a switch between them
            // keeps the limit; these are created in Start, so this must not run earlier.
            set
            {
                _currentMaxSpeed = value;
                _manualMovement.MaxSpeedLimitation = value;
                _pathMovement.MaxSpeedLimitation = value;
                _precisePathMovement.MaxSpeedLimitation = value;
                _turnMovement.MaxSpeedLimitation = value;
            }
        }

        private MoveType _moveType = MoveType.Walk;
        public MoveType CurrentMoveType
        {
            get { return _moveType; }

            // All flags the Animator has are cleared first, so at most one is true afterwards;
            // Walk (or any unlisted type) leaves them all false. A requested type whose parameter
            // is missing only logs an error.
            private set
            {
                if ( _canRun )
                {
                    _animator.SetBool( "isRunning", false );
                }

                if ( _canSneak )
                {
                    _animator.SetBool( "isSneaking", false );
                }

                if ( _canCrawl )
                {
                    _animator.SetBool( "isCrawling", false );
                }


                _moveType = value;

                switch ( _moveType )
                {
                    case MoveType.Run:
                        {
                            if ( _canRun )
                            {
                                _animator.SetBool( "isRunning", true );
                            }
                            else
                            {
                                Debug.LogError( name + " cannot run. No parameter isRunning in Animator." );
                            }
                        }
                        break;

                    case MoveType.Sneak:
                        {
                            if ( _canSneak )
                            {
                                _animator.SetBool( "isSneaking", true );
                            }
                            else
                            {
                                Debug.LogError( name + " cannot sneak. No parameter isSneaking in Animator." );
                            }
                        }
                        break;

                    case MoveType.Crawl:
                        {
                            if ( _canCrawl )
                            {
                                _animator.SetBool( "isCrawling", true );
                            }
                            else
                            {
                                Debug.LogError( name + " canot crawl. No parameter isCrawling in Animator." );
                            }
                        }
                        break;
                }
            }
        }

        #region PUBLIC
        /// <summary>
        /// Only Player characters read input, get their manual movement stopped when input is
        /// blocked, and play idle variations.
        /// </summary>
        public ControllerType   Type = ControllerType.AI;

        /// <summary>
        /// Degrees of signed yaw beyond which IsTurnRequired reports that a turn is needed.
        /// </summary>
        public float            TurnThreshold = 60f;

        public bool             IsObstacle = true;
        /// <summary>
        /// Value restored when ObstacleRadius is set to -1.
        /// </summary>
        public float            DefaultObstacleRadius = 0.5f;
        #endregion

        #region Monobehaviour

        // Use this for initialization
        private void Start()
        {
            // The animator controller is fetched first because the path and turn controllers below
            // need its HasPivotAnimations flag.
            _animatorCtrl = GetComponent<CharacterAnimatorController>();
            _animatorCtrl.ControlCommands.State = CharacterAnimatorController.ActorState.DefaultMotion;
            _animator = GetComponent<Animator>();

            _canRun = _animator.parameters.Any( param => param.name == "isRunning" );
            _canSneak = _animator.parameters.Any( param => param.name == "isSneaking" );
            _canCrawl = _animator.parameters.Any( param => param.name == "isCrawling" );

            _manualMovement = new ManualMovementController( transform );
            _pathMovement = new PathMovementController( transform, _animatorCtrl.HasPivotAnimations );
            _precisePathMovement = new AccuratePathMovementController( transform, _animatorCtrl.HasPivotAnimations );
            _turnMovement = new TurnMovementController( transform, _animatorCtrl.HasPivotAnimations );

            // Interaction blocks arrive over the message bus and toggle _userInputAllowed.
            _messageBus = ServiceLocator.GetService<IMessageBus>();
            _messageBus.Subscribe<InteractionBlockChangedMessage>( OnInteractionBlockChanged );

            // Must be built after _state and _continuous exist; it reads the first and writes the
            // second.
            _smoother = new ContinuousCharacterState( _state, _continuous );

            SetIdleDelay();

            _currentMovementControllers.Add( this );
        }

        /// <summary>
        /// When false, a Player character gets no input checks and its manual movement is stopped
        /// each frame, while scripted path or turn movements keep running.
        /// </summary>
        private bool _userInputAllowed = true;

        private void OnDestroy()
        {
            _currentMovementControllers.Remove( this );
        }

        private void OnInteractionBlockChanged( InteractionBlockChangedMessage obj )
        {
            // The idle countdown restarts on every block change so an idle variation does not fire
            // right after control returns.
            _userInputAllowed = obj.MayInteract( BlockOperations.Move );
            _idleStopWatch = 0;
        }

        // Update is called once per frame
        private void Update()
        {
            // Paused
            if ( 0 == Time.timeScale )
            {
                // With timeScale 0 nothing advances: no input, controller, smoothing or animator
                // updates.
                return;
            }

            if ( ControllerType.Player == Type && _userInputAllowed )
            {
                CheckInput();
            }
            else
            {
                // Only manual movement is stopped; path and turn movements started by scripts
                // continue for AI characters and while input is blocked.
                if ( _activeMovementController == _manualMovement )
                {
                    StopMovement();
                }
            }

            // Order matters: the controller writes _state, the smoother then derives _continuous,
            // and only then is it pushed to the animator, all in the same frame.
            UpdateMovementController();

            _smoother.Update( Time.deltaTime );
            UpdateAnimator( _continuous );
        }

        private void CheckInput()
        {
            // Input while another controller is active switches to manual control, which aborts
            // that movement and fires its callback with Abort.
            if ( _manualMovement.Requested &&
                _activeMovementController != _manualMovement )
            {
                MovePlayerDriven();
            }
            else if ( _manualMovement.Requested &&
                    _animatorCtrl.PlayingIdleVar )
            {
                // Input while manual control is already active interrupts a playing idle variation
                // by returning to default motion.
                _animatorCtrl.StateTransition( CharacterAnimatorController.ActorState.DefaultMotion );
            }
        }
        #endregion

        public static void UpdateContextMoveType( IContextProvider context )
        {
            // Only a context on the "location" layer changes the move type; null or other layers
            // leave the existing Context overrides untouched.
            if ( null == context ||
                 context.Layer != "location" )
            {
                return;
            }

            MoveType moveType = MoveType.Walk;

            // Running wins over sneaking when both flags are set; neither gives Walk.
            if ( context.PlayerRunning )
            {
                moveType = MoveType.Run;
            }
            else if ( context.PlayerSneaking )
            {
                moveType = MoveType.Sneak;
            }

            IPlayerControl playerControl = ServiceLocator.GetService<IPlayerControl>();

            CharacterMovementController player = playerControl.CurrentPlayerRepresentation.GetComponent<CharacterMovementController>();
            if ( null != player )
            {
                // Context is the lowest priority, so Action, Sequence or Region overrides still
                // win over this value.
                player.SetMoveTypeOverride( OverridePriority.Context, moveType );
            }

            ICompanionControl companionControl = ServiceLocator.GetService<ICompanionControl>();
            // Companions receive the same Context move type as the player.
            foreach ( CompanionBehaviourSet companion in companionControl.CurrentCompanions )
            {
                CharacterMovementController companionMovement = companion.Identifier.GetComponent<CharacterMovementController>();

                if (null != companionMovement)
                {
                    companionMovement.SetMoveTypeOverride( OverridePriority.Context, moveType );
                }
            }
        }

        public void SetMoveTypeOverride( OverridePriority priority, MoveType moveType )
        {
            // MoveType.None acts as a clear request rather than a stored value, so the table never
            // holds None.
            if ( MoveType.None == moveType )
            {
                ClearMoveTypeOverride( priority );
            }
            else if ( !_moveTypeOverrides.ContainsKey( priority ) )
            {
                _moveTypeOverrides.Add( priority, moveType );
            }
            else
            {
                _moveTypeOverrides[priority] = moveType;
            }

            UpdateMoveType();
        }

        public void ClearMoveTypeOverride( OverridePriority priority )
        {
            _moveTypeOverrides.Remove( priority );
            UpdateMoveType();
        }

        /// <summary>
        /// Walks priorities from highest to lowest and takes the first stored type; with
        /// Region=Sneak and Context=Run the result is Sneak. With no entries it falls back to Walk,
        /// and the setter reapplies animator bools even when the type did not change.
        /// </summary>
        private void UpdateMoveType()
        {
            // Default
            MoveType moveType = MoveType.Walk;
            foreach ( OverridePriority priority in System.Enum.GetValues( typeof( OverridePriority ) ) )
            {
                if ( _moveTypeOverrides.ContainsKey( priority ) )
                {
                    // Set The Overriden move type
                    moveType = _moveTypeOverrides[priority];
                    break;
                }
            }

            CurrentMoveType = moveType;
        }

        public void SetMaxSpeedOverride( OverridePriority priority, float normalizedMaxSpeed )
        {
            // 1 means unrestricted and removes the entry; the comparison is exact, so 0.9999 is
            // stored as an override.
            if ( normalizedMaxSpeed == 1f )
            {
                ClearMaxSpeedOverride( priority );
            }
            else if ( !_maxSpeedOverrides.ContainsKey( priority ) )
            {
                _maxSpeedOverrides.Add( priority, normalizedMaxSpeed );
            }
            else
            {
                _maxSpeedOverrides[priority] = normalizedMaxSpeed;
            }

            UpdateMaxSpeed();
        }

        public void ClearMaxSpeedOverride( OverridePriority priority )
        {
            _maxSpeedOverrides.Remove( priority );
            UpdateMaxSpeed();
        }

        /// <summary>
        /// Takes the first override by priority, not the minimum: with Action=0.8 and Region=0.5
        /// the limit is 0.8. With no entries it is 1.
        /// </summary>
        private void UpdateMaxSpeed()
        {
            float maxSpeedNormalized = 1f;
            foreach ( OverridePriority priority in System.Enum.GetValues( typeof( OverridePriority ) ) )
            {
                if ( _maxSpeedOverrides.ContainsKey( priority ) )
                {
                    // Set The Overriden max speed
                    maxSpeedNormalized = _maxSpeedOverrides[priority];
                    break;
                }
            }

            CurrentMaxSpeed = maxSpeedNormalized;
        }

        #region Movement

        /// <summary>
        /// Returns null when the character is not within 2 units of the navmesh or no path is
        /// found. Otherwise it returns the corner path, optionally extended past the navmesh edge
        /// and prefixed with a step back onto the mesh.
        /// </summary>
        public Path FindPath( Vector3 target, bool allowLeaveNavMesh )
        {
            // -1 = all areas
            int areaMask = -1;

            NavMeshPath path = new NavMeshPath();
            Path result = null;

            NavMeshHit myPositionEdge;
            // Pathing starts from the nearest navmesh point, since CalculatePath needs a source on
            // the mesh.
            if ( !NavMesh.SamplePosition( transform.position, out myPositionEdge, OUTSIDE_NAVMESH_THRESHOLD * 10, areaMask ) )
            {
                return null;
            }

            // faild holds CalculatePath's return value, which is true when a complete or partial
            // path was found.
            bool faild = NavMesh.CalculatePath( myPositionEdge.position, target, areaMask, path );

            NavMeshHit targetEdge;
            if ( faild )
            {
                result = Path.Create( path.corners, OUTSIDE_NAVMESH_THRESHOLD );
            }
            else if ( allowLeaveNavMesh )
            {
                // Only with allowLeaveNavMesh is an off-mesh target retried via its nearest
                // navmesh point within 2 units.
                if ( !NavMesh.SamplePosition( target, out targetEdge, OUTSIDE_NAVMESH_THRESHOLD * 10, areaMask ) )
                {
                    return null;
                }

                faild = NavMesh.CalculatePath( myPositionEdge.position, targetEdge.position, areaMask, path );

                if ( faild )
                {
                    result = Path.Create( path.corners, OUTSIDE_NAVMESH_THRESHOLD );
                    // If the target itself lies off the mesh, a final walk node from the mesh edge
                    // to the exact target is appended.
                    if ( target != targetEdge.position )
                    {
                        result.Nodes.Add( new WalkNode( target, false ) );
                    }
                }
            }

            Vector3 toNavMesh = myPositionEdge.position - transform.position;
            // Height is ignored so a navmesh baked slightly below the feet does not count as being
            // off the mesh.
            toNavMesh.y = 0;
            // A character more than 0.2 horizontally from the mesh, e.g. 0.5, first walks back
            // onto it via a prepended node.
            if ( null != result &&
                 toNavMesh.magnitude > OUTSIDE_NAVMESH_THRESHOLD )
            {
                result.Nodes.Insert( 0, new MoveToNavMeshNode( transform.position ) );
            }

            return result;
        }

        #endregion

        #region Research

        private void UpdateAnimator( CharacterVisualState state )
        {
            CharacterAnimatorController.ActorCommands commands = _animatorCtrl.ControlCommands;

            commands.Direction = state.Direction;
            commands.Move = state.Walk;
            commands.Sidestep = state.SideStep;
            commands.AnimSpeed = state.AnimSpeed;
            commands.BlendDuration = state.BlendDuration;

            // Only Animation, PivotL and PivotR map to special actor states; every other status
            // becomes DefaultMotion.
            if ( state.Status == CharacterVisualStatusEffect.Animation )
            {
                commands.State = CharacterAnimatorController.ActorState.Animation;
            }
            else if ( state.Status == CharacterVisualStatusEffect.PivotL )
            {
                commands.State = CharacterAnimatorController.ActorState.PivotL;
            }
            else if ( state.Status == CharacterVisualStatusEffect.PivotR )
            {
                commands.State = CharacterAnimatorController.ActorState.PivotR;
            }
            else
            {
                commands.State = CharacterAnimatorController.ActorState.DefaultMotion;
            }
        }

        private void ResetState()
        {
            // AnimSpeed and BlendDuration are left out because UpdateMovementController resets
            // them every frame anyway.
            _state.Status = CharacterVisualStatusEffect.None;
            _state.Direction = 0;
            _state.SideStep = 0;
            _state.Walk = 0;
        }

        private float _idleDelay;
        private float _idleStopWatch;

        private void SetIdleDelay()
        {
            // The float overload is used, so the delay is any value from 10 to 20 seconds.
            _idleDelay = Random.Range( IDLE_DELAY_MIN, IDLE_DELAY_MAX );
        }

        /// <summary>
        /// Factor of the last controller stopped by StopMovement, handed to the next controller
        /// started from an idle state so the navmesh constraint carries over; starts at 1.
        /// </summary>
        private float _lastConstrainToNavMeshFactor = 1;
        
        private void UpdateMovementController()
        {
            // Paused
            if ( 0 == Time.timeScale )
            {
                return;
            }


            // Per-frame defaults written before the active controller updates, which may override
            // them.
            _state.AnimSpeed = 1;
            _state.BlendDuration = OUTSIDE_NAVMESH_THRESHOLD;
            if ( _activeMovementController != null )
            {
                // UpdateState returns true once the controller has finished its movement.
                if ( _activeMovementController.UpdateState( _state, Time.deltaTime ) )
                {
                    // Call back might cause movement changes
                    IMovementController movementController = _activeMovementController;

                    // Execut Call back!
                    ExecuteCallback( MovementResult.Complete );

                    // If no new movement is send by call back
                    // Thus still no new movement active
                    // Set to Default
                    if ( _activeMovementController == movementController )
                    {
                        // Falls back to manual control, which also carries the finished
                        // controller's navmesh factor over.
                        MovePlayerDriven();
                    }
                }
            }
            else
            {
                ResetState();
            }

            if ( MayPlayIdle() )
            {
                // The stopwatch only runs while no manual input is requested; any input resets it.
                if ( !_manualMovement.Requested )
                {
                    _idleStopWatch += Time.deltaTime;
                }
                else
                {
                    _idleStopWatch = 0;
                }

                // E.g. with a delay of 14.3 the variation plays after 14.3 seconds without input,
                // then a new delay is drawn.
                if ( _idleStopWatch >= _idleDelay )
                {
                    _animatorCtrl.PlayIdle();

                    _idleStopWatch = 0;

                    SetIdleDelay();
                }
            }
            else
            {
                _idleStopWatch = 0;
            }
        }

        /// <summary>
        /// True only for a Player with no current or pending animation that is under manual control
        /// or has no active controller.
        /// </summary>
        private bool MayPlayIdle()
        {
            if ( ControllerType.Player != Type )
            {
                return false;
            }

            if ( null != _animatorCtrl.CurrentAnimation ||
                 _animatorCtrl.AnimationPending )
            {
                return false;
            }

            return ( _activeMovementController == _manualMovement ||
                     _activeMovementController == null );
        }

        private void SetCallback( MovementCompleteCallback callback )
        {
            // A replaced callback is told Abort before the new one is stored. Unlike
            // ExecuteCallback, this does not publish the tag message or clear persisted movement.
            if ( null != _callback )
            {
                _callback( MovementResult.Abort );
            }

            _callback = callback;
        }

        private void ExecuteCallback( MovementResult result )
        {
            // The field is cleared before invoking, so a callback that starts a new movement can
            // register its own callback without it being wiped or called again.
            MovementCompleteCallback savedCallback = _callback;
            _callback = null;

            if ( null != savedCallback )
            {
                savedCallback( result );
            }

            if ( !string.IsNullOrEmpty( _currentTag ) )
            {
                /* current code discriminates only if any sequence
                   is listening to any movement complete, does not care
                   for which one. it is indipendent of movement initiator
               */
                ServiceLocator.GetService<IMessageBus>().Publish( new MovementCompleteMessage( this, _currentTag, result ) );
                _currentTag = null;
            }
            // might be called after destroying own character
            gameObject.GetComponent<SceneObjectIdentifier>().Persistance.ClearMovement(); //< stop moving
        }

        public void StopMovement()
        {
            // The callback is fired before aborting, and the factor is kept so the next movement
            // started from idle continues with it.
            ExecuteCallback( MovementResult.Abort );

            if ( null != _activeMovementController )
            {
                _activeMovementController.Abort();
                _lastConstrainToNavMeshFactor = _activeMovementController.ConstrainToNavMeshFactor;
            }
            _activeMovementController = null;
        }

        public void MovePlayerDriven()
        {
            // If manual control is already active it stays active with an unchanged factor; only
            // the callback is fired.
            ExecuteCallback( MovementResult.Abort );
            if ( _activeMovementController != null &&
                 _activeMovementController != _manualMovement )
            {
                _activeMovementController.Abort();
                _manualMovement.ConstrainToNavMeshFactor = _activeMovementController.ConstrainToNavMeshFactor;
            }
            else if ( _activeMovementController == null )
            {
                _manualMovement.ConstrainToNavMeshFactor = _lastConstrainToNavMeshFactor;
            }

            _activeMovementController = _manualMovement;
        }

        /// <summary>
        /// Path movement to a point stopping within distanceThreshold, without a tag or
        /// persistence. On a failed path only an Error callback is given and the current movement
        /// continues.
        /// </summary>
        public void MoveTo( Vector3 point, float distanceThreshold, MovementCompleteCallback callback )
        {
            Path path = FindPath( point, false );
            if ( path == null )
            {
                if ( null != callback )
                {
                    callback( MovementResult.Error );
                }

                Debug.LogError( "Did not find path to " + point );
                return;
            }

            if ( _activeMovementController != null )
            {
                _activeMovementController.Abort();
                _pathMovement.ConstrainToNavMeshFactor = _activeMovementController.ConstrainToNavMeshFactor;
                
            }
            else
            {
                _pathMovement.ConstrainToNavMeshFactor = _lastConstrainToNavMeshFactor;
            }

            // Fires the old callback with Abort, then the new callback is assigned directly.
            ExecuteCallback( MovementResult.Abort );
            _callback = callback;
            _activeMovementController = _pathMovement;
            _pathMovement.Start( path, distanceThreshold );
        }

        /// <summary>
        /// Precise movement that ends turned to direction. On failure it reports Error and leaves
        /// the current movement running; with persistant set it records the request in the object's
        /// persistence data.
        /// </summary>
        public void MoveTo( Vector3 point, Quaternion direction, MovementCompleteCallback callback, bool allowLeaveNavMesh = false, string movementTag = null, bool persistant = true )
        {
            Path path = FindPath( point, allowLeaveNavMesh );
            if ( path == null )
            {
                if ( null != callback )
                {
                    callback( MovementResult.Error );
                }

                Debug.LogError( "Did not find path to " + point );
                return;
            }

            // The final facing needs a WalkNode end, whose position becomes the WalkAndTurnNode
            // target.
            WalkNode lastWalk = path.Nodes.LastOrDefault() as WalkNode;
            if ( lastWalk == null )
            {
                if ( null != callback )
                {
                    callback( MovementResult.Error );
                }

                Debug.LogError( "path end node is not a WalkNode" );
                return;
            }

            // If the off-mesh target was not reached by the path, the turn node is appended.
            // Otherwise the last walk node is replaced by a walk-and-turn node to the same
            // position, so the path gets no extra step.
            if ( allowLeaveNavMesh && lastWalk.TargetPosition != point )
            {
                path.JoinBack( new WalkAndTurnNode( point, direction ) );
            }
            else
            {
                path.Nodes.RemoveAt( path.Nodes.Count - 1 );
                path.JoinBack( new WalkAndTurnNode( lastWalk.TargetPosition, direction ) );
            }

            // The previous callback is aborted and the new tag replaces the old one without
            // publishing a message for it.
            SetCallback( callback );
            _currentTag = movementTag;
            if ( _activeMovementController != null )
            {
                _activeMovementController.Abort();
                _precisePathMovement.ConstrainToNavMeshFactor = _activeMovementController.ConstrainToNavMeshFactor;
            }
            else
            {
                _precisePathMovement.ConstrainToNavMeshFactor = _lastConstrainToNavMeshFactor;
            }

            _activeMovementController = _precisePathMovement;
            _precisePathMovement.Start( path );

            if ( persistant )
            {
                gameObject.GetComponent<SceneObjectIdentifier>().Persistance.StoreMovement( point, direction, allowLeaveNavMesh, movementTag );
            }
        }

        public bool IsTurnRequired( Vector3 point )
        {
            // Converting to local space makes +z the character's forward and +x its right.
            Vector3 direction = transform.InverseTransformDirection( point - transform.position );
            // Signed yaw to the point: straight right gives 90, straight behind 180, so with the
            // default 60 both need a turn. A point at the character's own position gives 0.
            float angle = Mathf.Rad2Deg * Mathf.Atan2( direction.x, direction.z );
            return Mathf.Abs( angle ) > TurnThreshold;
        }

        public void TurnTo( Vector3 point, MovementCompleteCallback callback )
        {
            // The old callback is aborted before the new one is stored, then the active controller
            // is aborted and its navmesh factor handed to the turn controller.
            ExecuteCallback( MovementResult.Abort );
            _callback = callback;
            if ( _activeMovementController != null )
            {
                _activeMovementController.Abort();
                _turnMovement.ConstrainToNavMeshFactor = _activeMovementController.ConstrainToNavMeshFactor;
            }
            else
            {
                _turnMovement.ConstrainToNavMeshFactor = _lastConstrainToNavMeshFactor;
            }

            _activeMovementController = _turnMovement;
            _turnMovement.Start( point );
        }

        public void OnDrawGizmosSelected()
        {
            // Each controller is null-checked because the editor may draw gizmos before Start has
            // created them.
            if ( _pathMovement != null )
            {
                _pathMovement.GizmoUtil.Draw();
            }

            if ( _manualMovement != null )
            {
                _manualMovement.GizmoUtil.Draw();
            }

            if ( _precisePathMovement != null )
            {
                _precisePathMovement.GizmoUtil.Draw();
            }

            if ( _turnMovement != null )
            {
                _turnMovement.GizmoUtil.Draw();
            }
        }

        /// <summary>
        /// Trigger colliders currently entered, maintained by MovementRestrictionEntered and
        /// MovementRestrictionExited.
        /// </summary>
        private HashSet<Collider> EnteredMovementRestrictionTriggers = new HashSet<Collider>();

        private MovementRestrictionRegion GetNearestMovementRestrictionRegion()
        {
            // In some scenes sometimes the collider,
            // lost their trigger status
            // This makes the collider unusable for SceneObjectTracker
            EnteredMovementRestrictionTriggers.RemoveWhere( collider =>
            {
                return collider == null ||
                       !collider.gameObject.activeInHierarchy;
            } );

            MovementRestrictionRegion nearestRestrictionRegion = null;
            float nearestDistance = float.MaxValue;
            foreach ( Collider collider in EnteredMovementRestrictionTriggers )
            {
                // Nearness uses the collider's transform position, not its closest surface point,
                // and colliders without a MovementRestrictionRegion in their parents are skipped.
                float distance = Vector3.Distance( collider.transform.position, transform.position );
                if ( distance < nearestDistance )
                {
                    MovementRestrictionRegion restrictionRegion = collider.GetComponentInParent<MovementRestrictionRegion>();
                    if ( restrictionRegion != null )
                    {
                        nearestRestrictionRegion = restrictionRegion;
                        nearestDistance = distance;
                    }
                }
            }

            return nearestRestrictionRegion;
        }

        public void MovementRestrictionEntered( Collider collider )
        {
            EnteredMovementRestrictionTriggers.Add( collider );
            UpdateMovementRestriction();
        }

        public void MovementRestrictionExited( Collider collider )
        {
            EnteredMovementRestrictionTriggers.Remove( collider );
            UpdateMovementRestriction();
        }

        /// <summary>
        /// Applies the nearest region's move type and speed at Region priority, or clears both when
        /// no region remains. A region move type of None or speed of 1 clears that entry as well.
        /// </summary>
        public void UpdateMovementRestriction()
        {
            MovementRestrictionRegion nearestRestrictionRegion = GetNearestMovementRestrictionRegion();
            if ( null != nearestRestrictionRegion )
            {
                SetMoveTypeOverride( OverridePriority.Region, nearestRestrictionRegion.MoveType );
                SetMaxSpeedOverride( OverridePriority.Region, nearestRestrictionRegion.MaxSpeedNormalized );
            }
            else
            {
                ClearMoveTypeOverride( OverridePriority.Region );
                ClearMaxSpeedOverride( OverridePriority.Region );
            }
        }
        #endregion

    }
}
