/*
 * Pairs a target Transform with the kind of change to apply, the amount for each kind, and a
 * speed.
 */
using System;
using UnityEngine;

[Serializable]
public struct LeverTransform
{
    public Transform Target;
    public TransformType TransformType;

    public Vector2 Move;
    public float Rotate;
    public float Scale;

    public float Speed;
}

public enum TransformType
{
    Move,
    Rotate,
    Scale
}
