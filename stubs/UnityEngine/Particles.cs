// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        Mesh shapeMesh;
        bool playing;

        public bool isPlaying { get { return playing; } }
        // Particles are not simulated: the count is what was emitted since the last Clear.
        public int particleCount { get; private set; }

        /// <summary>
        /// Only the mesh is kept in this stub, while Unity's shape module also carries the shape
        /// type, radius, angle and its other emitter settings.
        /// </summary>
        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public Mesh mesh { get { return system.shapeMesh; } set { system.shapeMesh = value; } }
        }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play(bool withChildren = true)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (ParticleSystem p in Family(withChildren)) p.playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Family(withChildren)) p.playing = false;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem p in Family(withChildren)) p.particleCount = 0;
        }

        public void Emit(int count) { particleCount += count; }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public class WindZone : Component
    {
        public float windMain = 1f;
    }
}
