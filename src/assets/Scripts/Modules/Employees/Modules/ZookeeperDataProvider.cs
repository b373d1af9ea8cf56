/*
 * Data provider that exposes the id of a wrapped employee data provider and has empty commit
 * methods. ZookeeperModule checks for this type to see whether an enclosure already holds a
 * zookeeper.
 */
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Employees.Modules
{
    public class ZookeeperDataProvider : IGameEntityDataProvider
    {
        private readonly EmployeeDataProvider _dataProvider;

        public ZookeeperDataProvider(EmployeeDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        public string Id => _dataProvider.Data.Id;
        #region Implementation of IGameEntityDataProvider

        public void CommitUpdate() { }
        public void CommitEntityCreation() { }
        public void CommitEntityRemoval() { }

        #endregion
    }
}
