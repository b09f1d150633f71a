/*
 * Extension methods on Transform that reset it, overwrite single position coordinates, and start
 * DOTween moves, scales and rotations after first snapping the object to a start value. The tween
 * helpers reuse the coordinate setters and return nothing except DOScaleFromTo, whose Tweener can
 * be chained further.
 */
using UnityEngine;
using DG.Tweening;

public static class TransformExtension
{
    public static void Reset(this Transform transform, bool isLocal = false)
    {
        if (isLocal)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            // Dividing each local axis by the world (lossy) scale cancels the parent's scale, e.g.
            // parent scale 2 and local scale 3 give lossy 6 and a new local scale of 0.5, so the
            // world scale becomes 1.
            transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x, transform.localScale.y / transform.lossyScale.y, transform.localScale.z / transform.lossyScale.z);
        }
    }

    public static void SetPosX(this Transform me, float val)
    {
        // Reading into a Vector2 drops z, so writing it back sets the position's z to 0; the other
        // setters, DOLocalMoveFromToX and DOLocalMoveFromToY do the same.
        Vector2 pos;
        pos = me.transform.position;
        pos.x = val;
        me.transform.position = pos;
    }

    public static void SetPosY(this Transform me, float val)
    {
        Vector2 pos;
        pos = me.transform.position;
        pos.y = val;
        me.transform.position = pos;
    }


    public static void SetPosXY(this Transform me, float val, float val2)
    {
        Vector2 pos;
        pos = me.transform.position;
        pos.x = val;
        pos.y = val2;
        me.transform.position = pos;
    }

    public static void SetLocalPosX(this Transform me, float val)
    {
        Vector2 pos;
        pos = me.transform.localPosition;
        pos.x = val;
        me.transform.localPosition = pos;
    }

    public static void SetLocalPosY(this Transform me, float val)
    {
        Vector2 pos;
        pos = me.transform.localPosition;
        pos.y = val;
        me.transform.localPosition = pos;
    }


    public static void SetLocalPosXY(this Transform me, float val, float val2)
    {
        Vector2 pos;
        pos = me.transform.localPosition;
        pos.x = val;
        pos.y = val2;
        me.transform.localPosition = pos;
    }

    public static void DOLocalMoveFromX(this Transform me, float from, float time, float delay = 0)
    {
        // The target must be read before SetLocalPosX moves the object, otherwise the tween would
        // end at from; during any delay the object waits at from.
        float tolocalPosX = me.transform.localPosition.x;
        me.transform.SetLocalPosX(from);
        me.transform.DOLocalMoveX(tolocalPosX, time).SetDelay(delay);
    }

    public static void DOLocalMoveFromY(this Transform me, float from, float time, float delay = 0)
    {
        float tolocalPosY = me.transform.localPosition.y;
        me.transform.SetLocalPosY(from);
        me.transform.DOLocalMoveY(tolocalPosY, time).SetDelay(delay);
    }

    public static void DOLocalMoveFromToX(this Transform me, float from, float to, float time, float delay = 0)
    {
        me.transform.localPosition = new Vector2(from, me.transform.localPosition.y);
        me.transform.DOLocalMoveX(to, time).SetDelay(delay);
    }

    public static void DOLocalMoveFromToY(this Transform me, float from, float to, float time, float delay = 0)
    {
        me.transform.localPosition = new Vector2(me.transform.localPosition.x, from);
        me.transform.DOLocalMoveY(to, time).SetDelay(delay);
    }

    public static Tweener DOScaleFromTo(this Transform me, float from, float to, float time, float delay = 0)
    {
        // Through Vector2 the start scale has z of 0, while DOScale tweens all three axes to the
        // single value to.
        me.transform.localScale = new Vector2(from, from);
        return me.transform.DOScale(to, time).SetDelay(delay);
    }

    public static void DoRotateLoop(this Transform me, float z = 2f, float time = 2f)
    {
        // With z = 2 and a starting angle of 0, the object first turns to 2 degrees about its own
        // z axis. DORotate's target is an absolute world rotation, which also clears x and y. The
        // endless Yoyo loop then swings it linearly between 2 and -2, taking time seconds for each
        // half-swing.
        me.transform.Rotate(new Vector3(0f, 0f, z));
        me.transform.DORotate(new Vector3(0f, 0f, -z), time).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }
}
