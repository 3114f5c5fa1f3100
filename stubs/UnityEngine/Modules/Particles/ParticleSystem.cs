// Stand-in for UnityEngine.ParticleSystem and its enums: settings kept (modules write through to the system); emitted particles are kept and age with Time.time, nothing is drawn or moved.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoConstants = 3
    }

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Cone = 4,
        Box = 5,
        Circle = 10,
        Edge = 12
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_ConstantMin;
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
                m_ConstantMax = max;
            }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }

            // The largest value the curve can give (curves are not kept, only constants).
            internal float Max => m_Mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Max(m_ConstantMin, m_ConstantMax) : m_ConstantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
        }

        /// <summary>
        /// This MainModule has no loop setting, so _loop keeps its true default and every system
        /// here loops, while Unity's main.loop can turn looping off.
        /// </summary>
        public struct MainModule
        {
            internal ParticleSystem m_ParticleSystem;

            /// <summary>
            /// This stub lets duration change at any time, while Unity refuses the change and logs
            /// an error while the system is still playing.
            /// </summary>
            public float duration { get => m_ParticleSystem._duration; set => m_ParticleSystem._duration = value; }
            public bool playOnAwake { get => m_ParticleSystem._playOnAwake; set => m_ParticleSystem._playOnAwake = value; }
            public MinMaxCurve startDelay { get => m_ParticleSystem._startDelay; set => m_ParticleSystem._startDelay = value; }
            public MinMaxCurve startLifetime { get => m_ParticleSystem._startLifetime; set => m_ParticleSystem._startLifetime = value; }
            public MinMaxCurve startSize { get => m_ParticleSystem._startSize; set => m_ParticleSystem._startSize = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_ParticleSystem;

            public bool enabled { get => m_ParticleSystem._emissionEnabled; set => m_ParticleSystem._emissionEnabled = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_ParticleSystem;

            public ParticleSystemShapeType shapeType { get => m_ParticleSystem._shapeType; set => m_ParticleSystem._shapeType = value; }
            public float radius { get => m_ParticleSystem._shapeRadius; set => m_ParticleSystem._shapeRadius = value; }
        }

        public struct SubEmittersModule
        {
            internal ParticleSystem m_ParticleSystem;

            public bool enabled { get => m_ParticleSystem._subEmittersEnabled; set => m_ParticleSystem._subEmittersEnabled = value; }
        }

        internal float _duration = 5f;
        internal bool _loop = true;
        internal bool _playOnAwake = true;
        internal MinMaxCurve _startDelay = 0f;
        internal MinMaxCurve _startLifetime = 5f;
        internal MinMaxCurve _startSpeed = 5f;
        internal MinMaxCurve _startSize = 1f;
        internal bool _emissionEnabled = true;
        internal ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        internal float _shapeRadius = 1f;
        internal bool _subEmittersEnabled;

        private const int MaxParticles = 1000;

        // Run state; readonly, so Instantiate leaves the copy's own fresh state (a copy starts as new).
        private sealed class RunState
        {
            public readonly float created = Time.time;
            public bool started, playing, paused;
            public float playStart, pausedTime;
            public readonly List<Particle> particles = new List<Particle>();
            public readonly List<float> bornAt = new List<float>();
        }

        private readonly RunState _run = new RunState();

        // A system that plays on awake is playing from the moment it was added.
        private RunState Run
        {
            get
            {
                if (!_run.started)
                {
                    _run.started = true;
                    _run.playing = _playOnAwake;
                    _run.playStart = _run.created;
                }
                return _run;
            }
        }

        public MainModule main => new MainModule { m_ParticleSystem = this };
        public EmissionModule emission => new EmissionModule { m_ParticleSystem = this };
        public ShapeModule shape => new ShapeModule { m_ParticleSystem = this };
        public SubEmittersModule subEmitters => new SubEmittersModule { m_ParticleSystem = this };

        public float startLifetime { get => _startLifetime.constant; set => _startLifetime = value; }
        public float startSpeed { get => _startSpeed.constant; set => _startSpeed = value; }

        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        private float Elapsed => Run.paused ? _run.pausedTime : Time.time - _run.playStart;

        // Seconds into the current cycle.
        public float time
        {
            get
            {
                if (!Run.playing && !_run.paused) return 0f;
                float t = Mathf.Max(0f, Elapsed - _startDelay.constant);
                return _loop && _duration > 0f ? t % _duration : Mathf.Min(t, _duration);
            }
            set
            {
                float t = Mathf.Max(0f, value) + _startDelay.constant;
                if (Run.paused) _run.pausedTime = t;
                else _run.playStart = Time.time - t;
            }
        }

        // Emitting: looping, or not yet past the start delay plus the duration.
        private bool Emitting => Run.playing && (_loop || Elapsed < _startDelay.Max + _duration);

        public bool isPlaying => Emitting || (Run.playing && ParticleCount > 0);
        public bool isStopped => !isPlaying && !Run.paused;

        private int ParticleCount
        {
            get
            {
                Prune();
                return _run.particles.Count;
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                var run = ps.Run;
                if (run.paused) run.playStart = Time.time - run.pausedTime;
                else if (!ps.Emitting) run.playStart = Time.time;
                run.playing = true;
                run.paused = false;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Run.playing = false;
                ps._run.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.Clear(false);
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps._run.particles.Clear();
                ps._run.bornAt.Clear();
            }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.Emitting || ps.Run.paused || ps.ParticleCount > 0) return true;
            return false;
        }

        // Adds particles at the system's position with the start settings; they live startLifetime seconds.
        public void Emit(int count)
        {
            Prune();
            // Emit takes the largest value of each min-max setting and never reads the shape
            // module, so every particle starts at the system's position and moves along its
            // forward axis. Unity picks values between the min and max and places particles by the
            // shape. The particles kept here never move either: position keeps its first value.
            float lifetime = _startLifetime.Max;
            for (int i = 0; i < count && _run.particles.Count < MaxParticles; i++)
            {
                _run.particles.Add(new Particle
                {
                    position = transform.position,
                    velocity = transform.forward * _startSpeed.Max,
                    startLifetime = lifetime,
                    remainingLifetime = lifetime,
                    startSize = _startSize.Max
                });
                _run.bornAt.Add(Time.time);
            }
        }

        // Advances the system by t seconds (from the start when restart) and leaves it paused.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            // Unlike Unity, simulating emits no particles over the time t. It only moves the
            // clock; without restart it also ages the kept particles by t, because each birth time
            // is shifted back by t.
            foreach (var ps in Systems(withChildren))
            {
                var run = ps.Run;
                if (restart)
                {
                    ps.Clear(false);
                    run.pausedTime = t;
                }
                else
                {
                    run.pausedTime = ps.Elapsed + t;
                    for (int i = 0; i < run.bornAt.Count; i++) run.bornAt[i] -= t;
                }
                run.paused = true;
                run.playing = false;
            }
        }

        private void Prune()
        {
            float now = Time.time;
            var list = _run.particles;
            for (int i = list.Count - 1; i >= 0; i--)
                if (now - _run.bornAt[i] >= list[i].startLifetime)
                {
                    list.RemoveAt(i);
                    _run.bornAt.RemoveAt(i);
                }
        }

        public int GetParticles(Particle[] particles)
        {
            Prune();
            float now = Time.time;
            int n = Mathf.Min(particles.Length, _run.particles.Count);
            for (int i = 0; i < n; i++)
            {
                var p = _run.particles[i];
                p.remainingLifetime = p.startLifetime - (now - _run.bornAt[i]);
                particles[i] = p;
            }
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            float now = Time.time;
            _run.particles.Clear();
            _run.bornAt.Clear();
            for (int i = 0; i < size && i < particles.Length && i < MaxParticles; i++)
            {
                var p = particles[i];
                if (p.remainingLifetime <= 0f) continue;
                if (p.startLifetime < p.remainingLifetime) p.startLifetime = p.remainingLifetime;
                _run.particles.Add(p);
                _run.bornAt.Add(now - (p.startLifetime - p.remainingLifetime));
            }
        }
    }
}
