/*
 * Turns visitor numbers into ticket-office income for the main park. The office is looked up once,
 * on the first main-park ParkMessage. Each simulation tick adds income to a pending total, capped
 * at the office's free room. That total is then handed out in fixed chunks to entrance visitors
 * spawned toward the office. A visitor reaching the office (ReachedTicketOfficeMessage) moves its
 * chunk into the office's Money. After an offline period, income is added straight to Money
 * instead.
 */
using System;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Park.Messages;


namespace GalsaNia.Quatatia.Modules.TicketOffice
{
    public class TicketOfficeManager : InitializableService, ITicketOfficeManager
    {
        private IInstanceManager _instanceManager;
        private IVisitorManager _visitorManager;

        private BuildingDataProvider _ticketOffice;

        /// <summary>
        /// This is income earned by the simulation but not yet in the office, including amounts
        /// still carried by walking visitors.
        /// </summary>
        private float _pendingMoney;
        /// <summary>
        /// This is the part of _pendingMoney already given to spawned visitors who have not yet
        /// arrived.
        /// </summary>
        private float _moneyInQueue;

        /// <summary>
        /// This reads _ticketOffice, which stays null until a main ParkMessage has arrived.
        /// </summary>
        public GameEntity TicketOffice { get{ return _ticketOffice.Owner;} }

        public float CurrentIncreasePerVisitor { get; private set; }

        public TicketOfficeManager(IMessageBus messageBus, IVisitorManager visitorManager, IInstanceManager instanceManager) : base(messageBus)
        {
            _visitorManager = visitorManager;
            _instanceManager = instanceManager;
        }

        protected override void DeInitializeSelf()
        {
            // The reset means a later re-initialization starts with no office and empty totals.
            _ticketOffice = null;
            _pendingMoney = 0;
            _moneyInQueue = 0;
        }

        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimulationTick));
            AddSubscribtionForCleanup(_bus.Subscribe<ReachedTicketOfficeMessage>(OnReachedTicketOffice));
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));

			// The service reports ready before the office is found. Tick and arrival handlers
			// expect a main ParkMessage to have come first.
			IsInitializedSelf = true;
        }

        private void OnParkReceived(ParkMessage msg)
        {
            if (msg.Park.ParkType != ParkType.Main)
                return;

            // The office is looked up only once. LINQ First throws if no ticket office building
            // exists.
            if (_ticketOffice == null)
                _ticketOffice = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).First(b => b.GetModule<BuildingDataProvider>().BuildingType == BuildingType.TICKET_OFFICE).GetModule<BuildingDataProvider>();
        }

        private void OnReachedTicketOffice(ReachedTicketOfficeMessage msg)
        {
            // add money to ticket office
            _ticketOffice.Data.TicketOfficeInfo.Money += msg.PayedTicketPrice;
            // The chunk was counted in both totals when the visitor spawned, so it is removed from
            // both on arrival.
            _moneyInQueue -= msg.PayedTicketPrice;
            _pendingMoney -= msg.PayedTicketPrice;
            // This shows the paid amount as scrolling text at the office's centre cell.
            _bus.Publish(new ShowScrollingMessageMessage(this, msg.PayedTicketPrice.ToString(), Color.white, _ticketOffice.Owner.Spatial.CenterCell, Vector2.zero, IconUtils.GetIcon("icon_currency_default")));
        }

        private void OnSimulationTick(SimTickMessage msg)
        {
            // VOTicketOffice is a class, so changes through this local variable write into the
            // building data.
            VOTicketOffice ticketOffice = _ticketOffice.Data.TicketOfficeInfo;
            CurrentIncreasePerVisitor = msg.ParkState.ParkStateData.TicketOfficeIncreasePerVisitor;
            if(msg.ParkState.WasOffline)
            {
                // After an offline period, income is based on the maximum visitor count, not on
                // current visitors.
                float moneyToAdd = msg.ParkState.ParkStateData.TicketOfficeIncreasePerVisitor * _visitorManager.CalcMaxVisitors();
                // The addition is clamped so Money plus pending stays at or below MaxMoney. With
                // Money 80, pending 10, MaxMoney 100 and income 50, the result is min(140,100) -
                // 80 - 10 = 10.
                moneyToAdd = Math.Min(ticketOffice.Money + moneyToAdd + _pendingMoney, ticketOffice.MaxMoney) - ticketOffice.Money - _pendingMoney;
                if (moneyToAdd > 0)
                {
                    ticketOffice.Money += moneyToAdd;
                }
                // No visitors spawn on an offline tick.
                return;
            }
            
            float calcMoney = msg.ParkState.ParkStateData.TicketOfficeIncreasePerVisitor * _visitorManager.CurrentVisitors;
            // The new income is then clamped so Money plus pending never exceeds MaxMoney. With
            // Money 95, pending 3, income 4 and MaxMoney 100, pending becomes min(102,100) - 95 =
            // 5.
            _pendingMoney += calcMoney;

            // could go negative
            _pendingMoney = Math.Min(ticketOffice.Money + _pendingMoney, ticketOffice.MaxMoney) - ticketOffice.Money;

            // spawn visitor at entrance
            float entranceVisitorsPercent = Const.Get("entering_visitors_percent_per_minute");
            // This is the share of current visitors entering per minute, taken as a percent.
            float countEntranceVisitors = _visitorManager.CurrentVisitors * (entranceVisitorsPercent/100f );
            // The visitor count cancels out, so each chunk is the per-second constant × 60 × 100 /
            // percent. For 0.5 and 10 percent, that gives 300. With zero visitors the chunk is NaN
            // and the loop below does not run.
            float offlineMoney = Const.Get("office_money_per_second_per_visitor") * 60 * _visitorManager.CurrentVisitors/countEntranceVisitors;
            // Only money not yet given to a walking visitor is available to spawn.
            float availableNotSpawnedMoney = _pendingMoney - _moneyInQueue;
            // For example, 650 available with chunks of 300 spawns 2 visitors and leaves 50 for
            // later ticks.
            for (int i = 0; i < Math.Floor(availableNotSpawnedMoney/offlineMoney); i++)
            {
                // Visitors are spawned only while the current instance is the player's own.
                if (_instanceManager.Current.IsOwn)
                {
                    _moneyInQueue += offlineMoney;
                    _visitorManager.SpawnEntranceVisitor(offlineMoney, _ticketOffice.Owner);
                }
                else
                {
                    // Otherwise the chunk goes straight into the office and leaves pending.
                    // _moneyInQueue is untouched.
                    _ticketOffice.Data.TicketOfficeInfo.Money += offlineMoney;
                    _pendingMoney -= offlineMoney;
                }
            }
        }
    }
}
