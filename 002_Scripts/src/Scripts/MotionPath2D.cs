/*
 * Sends an object across the screen from beyond one edge to beyond the opposite edge, along a
 * straight line or a randomly jittering path, then relays a command. StartMotion stores the
 * settings and widens the screen bounds by half the sprite size so both ends lie off screen. It
 * then places the object at the widened bottom-left corner and starts a coroutine. After 0.1
 * seconds the coroutine builds the path and starts a LeanTween move. CreateMotionPath picks a
 * random lane on the cross axis, and CreateBezierGroup fills jittered points by stepping along the
 * move axis.
 */
using com.mirifen.fw.core;
using UnityEngine;
using com.mirifen.fw.entities.data;
using com.mirifen.fw.entities.data.statics;
using System.Collections;
using System.Collections.Generic;
using com.mirifen.fw.ui;

public class MotionPath2D : BaseSerializableObject {

    /// <summary>
    /// The full sprite size, used to inset the random lane range from the widened bounds.
    /// </summary>
    private Vector2 _spriteSize;
    private bool _useBezierPath;

    // From com.mirifen.fw.entities.data.statics.MoveDirection2D
    private int _moveDirection;
    /// <summary>
    /// Passed to LeanTween as the tween time, so this is the trip duration in seconds: a larger
    /// value moves slower.
    /// </summary>
    private float _moveSpeed;
    private Bounds2D _moveBounds = new Bounds2D();

    /// <summary>
    /// The largest random sideways offset between successive path points. StartMotion overwrites
    /// it, with 0 as its default.
    /// </summary>
    private float _pulsateRadius = 100;
    /// <summary>
    /// Used as the step along the move axis between path points, and a value of 0 yields no
    /// jittered path at all.
    /// </summary>
    private float _pulsateSpeed;

    /// <summary>
    /// The command relayed when the move finishes, an empty string unless one is given.
    /// </summary>
    private string _relayCmdOnComplete = string.Empty;

    protected override void InitObject() {

    }

    public override void ExecuteCmd(string cmd, string serializedParams) {

    }

    public override void SetParams(string serializedParams) {
        if (serializedParams != string.Empty) {
        }
    }

    #region PUBLIC

    public override string GetParams() {
        return string.Empty;
    }

    public void StopMotion() {
        // Cancels every LeanTween running on this GameObject, not only the motion tween.
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Moves and object in a straight line from the edge of the camera boundaries to the other side of the camera boundaries.
    /// Pass "true" to useBezierPath if you wish the motion to wave up and down as it moves from point A to point B.
    /// Use pulsateSpeed to define how max y and min y.
    /// Use direction to declare which direction to move in. Use MoveDirection2D constants as helper.
    /// </summary>
    public void StartMotion(float spriteWidth, float spriteHeight, bool useBezierPath = false, int moveDirection = 1, float moveSpeed = 50f, 
        float pulsateSpeed = 0f, float pulsateRadius = 0f, string relayCmdOnComplete = "") {
        _useBezierPath = useBezierPath;
        _moveDirection = moveDirection;
        _moveSpeed = moveSpeed;
        _pulsateSpeed = pulsateSpeed;
        _pulsateRadius = pulsateRadius;
        _relayCmdOnComplete = relayCmdOnComplete;

        // Ceil rounds half sizes up, so a width of 33 gives 17.
        float halfSpriteWidth = Mathf.Ceil(spriteWidth * 0.5f);
        float halfSpriteHeight = Mathf.Ceil(spriteHeight * 0.5f);

        _spriteSize = new Vector2(spriteWidth, spriteHeight);

        // Each side is pushed outward by half the sprite. For example, Top 240 with a 32-high
        // sprite gives 256, so the endpoints sit just off screen.
        _moveBounds.Top = PixelPerfectCamera.ScreenBounds.Top + halfSpriteHeight;
        _moveBounds.Left = PixelPerfectCamera.ScreenBounds.Left - halfSpriteWidth;
        _moveBounds.Bottom = PixelPerfectCamera.ScreenBounds.Bottom - halfSpriteHeight;
        _moveBounds.Right = PixelPerfectCamera.ScreenBounds.Right + halfSpriteWidth;

        // Set initial position
        transform.position = new Vector3(_moveBounds.Left, _moveBounds.Bottom, 0);

        // Delay start motion until sprite loads
        this.StartCoroutine("MotionStarter");
    }

    #endregion

    #region PRIVATE

    private IEnumerator MotionStarter() {
        // The path is built only after this wait, so bounds and size set in StartMotion are read
        // then.
        yield return new WaitForSeconds(0.1f);
        StartMotionTween();
    }

    /// <summary>
    /// Starts the motion tween based on the move direction.
    /// </summary>
    private void StartMotionTween() {
        Vector3[] motionPath = CreateMotionPath();
        // The path is empty for an invalid direction, or for a jittered path with zero pulsate
        // speed. In either case no tween starts and no command is relayed.
        if (motionPath.Length > 0) {
            if (_useBezierPath) {
                // LeanTween reads a Vector3 array as bezier segments of four points each, which is
                // why CreateBezierGroup emits points in fours. This call builds a second, freshly
                // randomized path rather than using motionPath.
                LeanTween.moveLocal(gameObject, CreateMotionPath(), _moveSpeed).setOnComplete(OnTweenComplete);
            } else {
                // The straight path has exactly two points, so the object snaps to the start and
                // tweens to the end.
                transform.localPosition = motionPath[0];
                LeanTween.moveLocal(gameObject, motionPath[1], _moveSpeed).setOnComplete(OnTweenComplete);
            }
        }
    }

    private Vector3[] CreateMotionPath() {
        List<Vector3> bezierGroup = new List<Vector3>();

        float startPointX = 0;
        float startPointY = 0;
        float endPointX = 0;
        float endPointY = 0;

        float primaryAxis = 0;
        float primaryAxisMin = 0;
        float primaryAxisMax = 0;

        bool isDirectionMappingValid = true;

        switch (_moveDirection) {
            case MoveDirection2D.UP:
            case MoveDirection2D.DOWN:
                // The lane is kept a full sprite width inside the widened left and right edges.
                primaryAxisMin = _moveBounds.Left + _spriteSize.x;
                primaryAxisMax = _moveBounds.Right - _spriteSize.x;
                primaryAxis = Random.Range(primaryAxisMin, primaryAxisMax);
                startPointX = primaryAxis;
                startPointY = (_moveDirection == MoveDirection2D.UP) ? _moveBounds.Bottom : _moveBounds.Top;
                endPointX = primaryAxis;
                endPointY = (_moveDirection == MoveDirection2D.UP) ? _moveBounds.Top : _moveBounds.Bottom;
                break;
            case MoveDirection2D.LEFT:
            case MoveDirection2D.RIGHT:
                primaryAxisMin = _moveBounds.Top - _spriteSize.y;
                // For example, Top 256, Bottom -256 and a 32-high sprite give a min of 224 and a
                // max of -192.
                primaryAxisMax = _moveBounds.Bottom + (_spriteSize.y * 2);
                startPointX = (_moveDirection == MoveDirection2D.RIGHT) ? _moveBounds.Left : _moveBounds.Right;
                primaryAxis = Random.Range(primaryAxisMin, primaryAxisMax);
                startPointY = primaryAxis;
                endPointX = (_moveDirection == MoveDirection2D.RIGHT) ? _moveBounds.Right : _moveBounds.Left;
                endPointY = primaryAxis;
                break;
            default:
                isDirectionMappingValid = false;
                // The path is left empty, so StartMotionTween does nothing.
                AppDebug.Log("INVALID DIRECTION: " + _moveDirection);
                break;
        }

        if (isDirectionMappingValid) {
            if (_useBezierPath) {
                switch (_moveDirection) {
                    case MoveDirection2D.UP:
                        // The vertical flag puts the lane on x and the moving coordinate on y.
                        CreateBezierGroup(bezierGroup, startPointY, endPointY, _pulsateSpeed, startPointX, primaryAxisMin, primaryAxisMax, true);
                        break;
                    case MoveDirection2D.DOWN:
                        // The step is negated so it heads toward the smaller end value, matching
                        // the backward walk in CreateBezierGroup.
                        CreateBezierGroup(bezierGroup, startPointY, endPointY, -_pulsateSpeed, startPointX, primaryAxisMin, primaryAxisMax, true);
                        break;
                    case MoveDirection2D.RIGHT:
                        CreateBezierGroup(bezierGroup, startPointX, endPointX, _pulsateSpeed, startPointY, primaryAxisMin, primaryAxisMax);
                        break;
                    case MoveDirection2D.LEFT:
                        CreateBezierGroup(bezierGroup, startPointX, endPointX, -_pulsateSpeed, startPointY, primaryAxisMin, primaryAxisMax);
                        break;
                }
            } else {
                bezierGroup.Add(new Vector3(startPointX, startPointY, 0));
                bezierGroup.Add(new Vector3(endPointX, endPointY, 0));
            }
        }

        return bezierGroup.ToArray();
    }

    /// <summary>
    /// Creates a bezier path which defines the begin and end points. The mid points are styled with horizontal pulsation.
    /// </summary>
    private void CreateBezierGroup(List<Vector3> bezierGroup, float moveAxisStart, float moveAxisEnd, float moveSteps, float pulsateAxis,
        float pulsateMin, float pulsateMax, bool isVerticalPath = false) {
        // Equal start and end count as moving backward.
        bool isMovingForward = (moveAxisStart < moveAxisEnd);
        // A zero step would never advance the loop, so no points are added.
        if (moveSteps == 0) {
            return;
        }
        // The step's sign must point from start toward end, otherwise this condition never turns
        // false. Each pass emits four points and advances three steps. For example, start -256,
        // end 256 and step 100 add -256, -156, -56 and 44, then 44, 144, 244 and 344. The last
        // point can therefore pass the end.
        while (isMovingForward ? (moveAxisStart <= moveAxisEnd) : (moveAxisStart >= moveAxisEnd)) {
            for (int i = 1; i <= 4; i++) {
                if (isVerticalPath) {
                    bezierGroup.Add(new Vector3(pulsateAxis, moveAxisStart, 0));
                } else {
                    bezierGroup.Add(new Vector3(moveAxisStart, pulsateAxis, 0));
                }
                // Breaking before the advance means the next pass repeats this point as its first,
                // so consecutive four-point segments join.
                if (i == 4) {
                    break;
                }
                // The offset is taken from the previous sideways value and then clamped. For
                // example, 100 with radius 30 lands between 70 and 130 before clamping.
                pulsateAxis = Random.Range(pulsateAxis - _pulsateRadius, pulsateAxis + _pulsateRadius);
                if (pulsateAxis <= pulsateMin) {
                    pulsateAxis = pulsateMin;
                } else if (pulsateAxis >= pulsateMax) {
                    pulsateAxis = pulsateMax;
                }
                moveAxisStart += moveSteps;
            }
        }
    }

    private void OnTweenComplete() {
        // Relays the stored command, which is the empty string when none was passed to
        // StartMotion.
        RelayCmd(_relayCmdOnComplete);
    }

    #endregion
}
