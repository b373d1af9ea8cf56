/*
 * Places a zookeeper employee into a forest enclosure and has it do the enclosure's care work.
 * Placement shows a hint, then hides it on commit or cancel. On commit the module assigns the
 * enclosure and starts moving the next team member that has no enclosure yet. While the employee
 * is active, it handles enclosure needs by logging work, and it recharges empty charge objects,
 * which also runs on every simulation update. SimulateWork replays work for the time the player
 * was away, and Dispose unregisters the entity from its enclosure.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Input;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Scripts.Motion;
using UnityEngine;
using Random = System.Random;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Employees.Modules
{
    public class ZookeeperModule : ContainedEntityPlacableModule, ISpatialStateListener, IEnclosureObjectModule, IEnclosureNeedHandler, ISimulationListener, IDisposable
    {
        private EmployeeDataProvider _employeeData;

        public ZookeeperModule(GameEntity entity, IMessageBus messageBus, bool adjustZoomToBounds, EmployeeDataProvider employeeData, IBalanceProvider balanceProvider)
            : base(entity, messageBus, adjustZoomToBounds, balanceProvider)
        {
            _employeeData = employeeData;
        }

        /// <summary>
        /// An enclosure takes at most one zookeeper: any contained object with a
        /// ZookeeperDataProvider rejects this one.
        /// </summary>
        protected override bool EnclosureAcceptsEntity(EnclosureContainerModule targetEnclosure)
        {
            return !targetEnclosure.ContainsObjectsOfType<ZookeeperDataProvider>();
        }

        public override void PlacementStarted()
        {
            base.PlacementStarted();
            // The same hint id is hidden again in PlacementCommit and PlacementCanceled.
            _messageBus.Publish(new ShowHintMessage(this, new HintConfig("hint_zookeeper_placement", Loca.Get("hint_zookeeper_placement"))));
        }

        public override void PlacementCommit()
        {
            base.PlacementCommit();
            _messageBus.Publish(new HideHintMessage(this, "hint_zookeeper_placement"));
            // Assigns the enclosure data of the container returned by GetValidContainer to this
            // entity.
            new AssignEnlosureCommand(_entity, GetValidContainer().GetModule<EnclosureDataProvider>()).Execute();

            // Looks for a member of the same team that still has no enclosure. When none is left,
            // placement ends here.
            var nextUnassignedEmployee = _employeeData.EmployeeTeam.Employees.FirstOrDefault(e => e.EnclosureId == null);

            if(nextUnassignedEmployee == null)
            {
                return;
            }

            var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            var inputMgr = ServiceLocator.Instance.GetService<IInputManager>();

            // Chains placement: the employee entity whose id matches is picked from all employee
            // entities and handed to a new move input mode, so team members are placed one after
            // another.
            inputMgr.StartInputMode(new MoveEntityInputMode(instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES).FirstOrDefault(e => e.GetModule<EmployeeDataProvider>().Data.Id == nextUnassignedEmployee.Id), true, false));
        }

        public override bool PlacementCanceled()
        {
            _messageBus.Publish(new HideHintMessage(this, "hint_zookeeper_placement"));
            return base.PlacementCanceled();
        }

        #region Implementation of ISpatialPlacableModuleListener

        public void OnSpatialMoved(Cell old, Cell @new, System.Collections.Generic.IEnumerable<Cell> oldOccupiedCells)
        {
            // Moves made before the entity is placed are ignored.
            if(_entity.CurrentState != GameEntityState.PLACED)
            {
                return;
            }

            // The difference of the two cell positions is only tested against zero, so the prefab
            // is repositioned only when the cell actually changed.
            var zookeeperWorldPosition = old.ToWorldPos() - @new.ToWorldPos();
            if(zookeeperWorldPosition != _zeroVetor3)
            {
                var prefabInstance = (_entity.Renderer as MeshRenderModule).PrefabInstance;
                if(prefabInstance != null)
                {
                    // Centres the prefab on the occupied cell bounds at height 0. For example,
                    // bounds at X 4 with width 2 give x 5.
                    prefabInstance.transform.position = new Vector3(
                        _entity.Spatial.OccupiedCells.Bounds.X + 0.5f * _entity.Spatial.OccupiedCells.Bounds.Width,
                        0,
                        _entity.Spatial.OccupiedCells.Bounds.Y + 0.5f * _entity.Spatial.OccupiedCells.Bounds.Height);
                    // The prefab always gets a fixed 180 degree turn about the vertical axis,
                    // whatever the spatial rotation.
                    prefabInstance.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }


        public void OnSpatialRotated(System.Collections.Generic.IEnumerable<Cell> oldOccupiedCells, float rotation)
        {

        }

        public void OnDeformed(System.Collections.Generic.IEnumerable<Cell> oldOccupiedCells)
        {

        }
        #endregion

        #region Implementation of IGameEntityModule

        /// <summary>
        /// Null until an enclosure is assigned. SimulateWork, the recharge step and Dispose all
        /// check for this.
        /// </summary>
        public GameEntity EnclosureEntity { get; set; }

        #endregion

        public EnclosureNeedHandlerPriority Priority => EnclosureNeedHandlerPriority.High;
        protected override EnclosureType RequiredEnclosureType => EnclosureType.Forest;

        /// <summary>
        /// Returns true only when the employee is active, after recharging empty charge objects and
        /// logging the satisfied need. Otherwise it returns false without doing anything.
        /// </summary>
        public bool HandleEnclosureNeed(EnclosureNeedModule enclosureNeedModule)
        {
            if(_employeeData.IsEmployeeActive())
            {
                MayReChargeEnclosureObjectChargeModule();
                var employee = GetEmployee();
                new SatisfyAnimalNeedEmployeeWorkLogCommand(employee, enclosureNeedModule).Execute();
                return true;
            }
            return false;
        }

        private IEmployee GetEmployee()
        {
            return _entity.GetModule<EmployeeDataProvider>().Data;
        }

        /// <summary>
        /// Replays away-time work for care, food and play, using the first animal's template needs
        /// as the values for every animal in the enclosure.
        /// </summary>
        internal void SimulateWork(int absendSeconds, bool contractExpired, IEmployeeManager employeeManager)
        {
            if(EnclosureEntity == null)
            {
                return;
            }
            var enclosureContainerModule = EnclosureEntity.GetModule<EnclosureContainerModule>();
            var animals = enclosureContainerModule.GetContainedObjectsByModule<AnimalDataProvider>();
            // An enclosure without animals yields no work.
            if(animals.Count() == 0)
            {
                return;
            }

            VOAnimalNeed[] animalNeeds = animals.First().GetModule<AnimalDataProvider>().Template.Needs;
            foreach(var needType in _needTypes)
            {
                VOAnimalNeed ni = animalNeeds.FirstOrDefault(vonitem => vonitem.NeedType == needType);
                // A need counts only if the absence is longer than its duration. For example, a
                // 1000 second absence with a 300 second duration gives 3 cycles, and with 4
                // animals that is 12 work counts.
                if(absendSeconds > ni.Duration)
                {
                    var times = Mathf.FloorToInt(absendSeconds / ni.Duration);
                    var workCount = times * animals.Count();
                    var baseXp = workCount * ni.Xp;
                    int finalXp = 0;

                    // The first charge object that supports this need turns the base XP into the
                    // final XP. It is recharged only while the contract has not expired.
                    var chargeModule = enclosureContainerModule.GetContainedObjectsByModule<IEnclosureObjectChargeModule>().FirstOrDefault(gameEntity => gameEntity.GetModule<IEnclosureObjectChargeModule>().SupportsNeed(needType));
                    if(chargeModule != null)
                    {
                        finalXp = chargeModule.GetModule<IEnclosureObjectChargeModule>().GetXp(baseXp);
                        if(!contractExpired)
                        {
                            chargeModule.GetModule<IEnclosureObjectChargeModule>().ReCharge();
                        }
                    }
                    else
                    {
                        finalXp = baseXp;
                    }

                    var enclosureNeedModule = EnclosureEntity.GetModules<EnclosureNeedModule>().FirstOrDefault(enm => enm.NeedType == needType);
                    // After the contract expires, the need is no longer reset, but the work log
                    // below is still updated.
                    if(!contractExpired)
                    {
                        enclosureNeedModule.ResetNeed(animals.FirstOrDefault().GetModule<AnimalDataProvider>());
                    }
                    var employee = _entity.GetModule<EmployeeDataProvider>().Data;
                    employeeManager.UpdateWorkLog(employee, enclosureNeedModule.GetEmployeeWorkType(needType), finalXp, workCount);
                }
            }
        }
        #region Implementation of ISimulationListener

        /// <summary>
        /// Every simulation update gives empty charge objects a chance to be recharged.
        /// </summary>
        public void UpdateSimulation()
        {
            MayReChargeEnclosureObjectChargeModule();
        }

        /// <summary>
        /// For each charge object in the enclosure that has zero charges, runs a recharge work-log
        /// command for this employee. Without an enclosure it does nothing.
        /// </summary>
        private void MayReChargeEnclosureObjectChargeModule()
        {
            if(EnclosureEntity != null)
            {
                var enclosureContainerModule = EnclosureEntity.GetModule<EnclosureContainerModule>();
                var containedObjectsByModule = enclosureContainerModule.GetContainedObjectsByModule<IEnclosureObjectChargeModule>();

                foreach(var chargeModuleEntity in containedObjectsByModule)
                {
                    var chargeModule = chargeModuleEntity.GetModule<IEnclosureObjectChargeModule>();
                    if(chargeModule.Charges == 0)
                    {
                        new RechargeEnclousreObjectChargeModuleWorkLogCommand(GetEmployee(), EnclosureEntity.GetModule<EnclosureDataProvider>(), chargeModule).Execute();
                    }
                }
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            // Unregisters from the enclosure unless the enclosure is missing or already disposed.
            if(EnclosureEntity != null && !EnclosureEntity.Disposed)
            {
                EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(_entity);
            }
        }

        #endregion

        /// <summary>
        /// The three needs that SimulateWork replays, in this order.
        /// </summary>
        private readonly NeedType[] _needTypes = {NeedType.Care, NeedType.Food, NeedType.Play};
        /// <summary>
        /// Zero vector that OnSpatialMoved compares the cell offset against.
        /// </summary>
        private Vector3 _zeroVetor3 = Vector3.zero;

    }
}
