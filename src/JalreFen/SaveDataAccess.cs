namespace JalreFen.Persistence {
	/// <summary>
	/// Handle on the container that saves TSave data, for code that only needs to start or write
	/// the save. TData is the game data the save belongs to. A container converts to it implicitly.
	/// </summary>
	public class SaveDataAccess<TData, TSave> where TSave : GenericDataSaveable, new() {
		private GenericSaveDataContainer<TSave> m_container;

		private SaveDataAccess(GenericSaveDataContainer<TSave> container) {
			m_container = container;
		}

		public static implicit operator SaveDataAccess<TData, TSave>(GenericSaveDataContainer<TSave> container) {
			return new SaveDataAccess<TData, TSave>(container);
		}

		public GenericSaveDataContainer<TSave>.SaveError New() {
			return m_container.New();
		}

		public GenericSaveDataContainer<TSave>.SaveError Save() {
			return m_container.Save();
		}
	}
}
