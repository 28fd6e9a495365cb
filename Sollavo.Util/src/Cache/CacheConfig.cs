/*
 * Holds the tuning values the cache classes read: Capacity is the number of buckets BucketCache
 * keeps filled, HalfLife is the seconds over which activity halves, Inertia is the divisor damping
 * each access boost, and RefreshCheckInterval is the seconds between source update checks.
 */
namespace Sollavo.Util.Cache {
    public class CacheConfig {
        private int m_capacity;
        private float m_halfLife;
        private float m_inertia;
        private int m_refreshCheckInterval;

        public CacheConfig() { /* empty constructor */}

        //
		// Properties
		//

		public int Capacity
		{
			get { return m_capacity; }
			set { m_capacity = value; }
		}

		public float HalfLife
		{
			get { return m_halfLife; }
			set { m_halfLife = value; }
		}

		public float Inertia
		{
			get { return m_inertia; }
			set { m_inertia = value; }
		}

        public int RefreshCheckInterval {
            get {
                return m_refreshCheckInterval;
            }
            set {
                m_refreshCheckInterval = value;
            }
        }
    }
}
