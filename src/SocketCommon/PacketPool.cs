/*
 * Keeps one object pool per packet type, so packets can be borrowed and returned instead of being
 * allocated for each message. A single, lazily created instance owns all eleven pools. Each Get
 * method borrows from its type's pool, and each Put method hands a packet back to it. Every pool
 * builds new packets with the type's parameterless constructor, and only the RoomCreate_Req pool
 * is filled up front.
 */
namespace SocketCommon {
    public class PacketPool {

        private ObjectPool<SampleEchoPacket> pool_SampleEchoPacket;
        private ObjectPool<StringSamplePacket> pool_StringSamplePacket;
        private ObjectPool<SampleComplexPacket> pool_SampleComplexPacket;
        private ObjectPool<RoomCreate_Req> pool_RoomCreate_Req;
        private ObjectPool<RoomJoin_Req> pool_RoomJoin_Req;
        private ObjectPool<RoomJoin_Ack> pool_RoomJoin_Ack;
        private ObjectPool<RoomJsonData_Req> pool_RoomJsonData_Req;
        private ObjectPool<RoomJsonData_Ack> pool_RoomJsonData_Ack;
        private ObjectPool<Logout_Req> pool_Logout_Req;
        private ObjectPool<Logout_Ack> pool_Logout_Ack;
        private ObjectPool<RoomOut_Ack> pool_RoomOut_Ack;

        /// <summary>
        /// The constructor is private, so the only instance comes from GetInstance. Each lambda is
        /// the factory its pool uses to create packets.
        /// </summary>
        private PacketPool() {
            pool_SampleEchoPacket = new ObjectPool<SampleEchoPacket>(() => {
                return new SampleEchoPacket();
            });
            pool_StringSamplePacket = new ObjectPool<StringSamplePacket>(() => {
                return new StringSamplePacket();
            });
            pool_SampleComplexPacket = new ObjectPool<SampleComplexPacket>(() => {
                return new SampleComplexPacket();
            });

            pool_RoomCreate_Req = new ObjectPool<RoomCreate_Req>(() => {
                return new RoomCreate_Req();
            });
            // Pre-creates 300 RoomCreate_Req objects in that pool; the other ten pools get no such
            // call here.
            pool_RoomCreate_Req.InitObjectPool(300);

            pool_RoomJoin_Req = new ObjectPool<RoomJoin_Req>(() => {
                return new RoomJoin_Req();
            });
            pool_RoomJoin_Ack = new ObjectPool<RoomJoin_Ack>(() => {
                return new RoomJoin_Ack();
            });
            pool_RoomJsonData_Req = new ObjectPool<RoomJsonData_Req>(() => {
                return new RoomJsonData_Req();
            });
            pool_RoomJsonData_Ack = new ObjectPool<RoomJsonData_Ack>(() => {
                return new RoomJsonData_Ack();
            });
            pool_Logout_Req = new ObjectPool<Logout_Req>(() => {
                return new Logout_Req();
            });
            pool_Logout_Ack = new ObjectPool<Logout_Ack>(() => {
                return new Logout_Ack();
            });
            pool_RoomOut_Ack = new ObjectPool<RoomOut_Ack>(() => {
                return new RoomOut_Ack();
            });
        }

        private static PacketPool _instance = null;
        /// <summary>
        /// Creates the pool on the first call and returns that same instance on every later call.
        /// </summary>
        public static PacketPool GetInstance() {
            if( _instance == null ) {
                _instance = new PacketPool();
            }

            return _instance;
        }

        /// <summary>
        /// Borrows an echo test packet; pair each Get with the matching Put once the packet is no
        /// longer needed.
        /// </summary>
        public SampleEchoPacket GetSampleEchoPacket() {
            return pool_SampleEchoPacket.GetObject();
        }
        public void PutSampleEchoPacket(SampleEchoPacket p) {
            pool_SampleEchoPacket.PutObject(p);
        }

        public StringSamplePacket GetStringSamplePacket() {
            return pool_StringSamplePacket.GetObject();
        }
        /// <summary>
        /// Despite its Get name, this overload takes a packet and returns it to the string sample
        /// pool, acting as the Put counterpart of the method above.
        /// </summary>
        public void GetStringSamplePacket(StringSamplePacket p) {
            pool_StringSamplePacket.PutObject(p);
        }

		public SampleComplexPacket GetSampleComplexPacket() {
            return pool_SampleComplexPacket.GetObject();
        }
        public void PutSampleComplexPacket(SampleComplexPacket p) {
            pool_SampleComplexPacket.PutObject(p);
        }

		/// <summary>
		/// Draws from the pool that the constructor prefilled with 300 packets.
		/// </summary>
		public RoomCreate_Req GetRoomCreate_Req() {
            return pool_RoomCreate_Req.GetObject();
        }
        public void PutRoomCreate_Req(RoomCreate_Req p) {
            pool_RoomCreate_Req.PutObject(p);
        }
		public RoomJoin_Req GetRoomJoin_Req() {
            return pool_RoomJoin_Req.GetObject();
        }
        public void PutRoomJoin_Req(RoomJoin_Req p) {
            pool_RoomJoin_Req.PutObject(p);
        }
		public RoomJoin_Ack GetRoomJoin_Ack() {
            return pool_RoomJoin_Ack.GetObject();
        }
        public void PutRoomJoin_Ack(RoomJoin_Ack p) {
            pool_RoomJoin_Ack.PutObject(p);
        }
		public RoomJsonData_Req GetRoomJsonData_Req() {
            return pool_RoomJsonData_Req.GetObject();
        }
        public void PutRoomJsonData_Req(RoomJsonData_Req p) {
            pool_RoomJsonData_Req.PutObject(p);
        }
		public RoomJsonData_Ack GetRoomJsonData_Ack() {
            return pool_RoomJsonData_Ack.GetObject();
        }
        public void PutRoomJsonData_Ack(RoomJsonData_Ack p) {
            pool_RoomJsonData_Ack.PutObject(p);
        }
		public Logout_Req GetLogout_Req() {
            return pool_Logout_Req.GetObject();
        }
        public void PutLogout_Req(Logout_Req p) {
            pool_Logout_Req.PutObject(p);
        }
		public Logout_Ack GetLogout_Ack() {
            return pool_Logout_Ack.GetObject();
        }
        public void PutLogout_Ack(Logout_Ack p) {
            pool_Logout_Ack.PutObject(p);
        }
		/// <summary>
		/// Gets the room exit acknowledgement, which has the same short-reason-plus-player-id
		/// layout as the login packets.
		/// </summary>
		public RoomOut_Ack GetRoomOut_Ack() {
            return pool_RoomOut_Ack.GetObject();
        }
        public void PutRoomOut_Ack(RoomOut_Ack p) {
            pool_RoomOut_Ack.PutObject(p);
        }
	}
}
