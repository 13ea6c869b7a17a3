// A stand-in for Unity (UnityEngine): the components and assets that the game's scripts use, as plain
// values; the physics and the frame loop are in Engine.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        [NonSerialized] internal HashSet<BoxCollider2D> contacts = new HashSet<BoxCollider2D>();
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>Centred on its object's position.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
    }

    public class Collision2D
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
    }

    public class AudioSource : Behaviour
    {
        public float time;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }
}
