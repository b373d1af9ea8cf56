/*
 * Serves numeric game constants by key. GameConstants gets its table from a template request
 * answered with a string-to-float dictionary, and the static Const helper looks that service up
 * once and forwards to it. Reads throw until the table arrives, and again after deinitialization
 * clears it.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Services
{
	public static class Const
	{
		private static IGameConstants _gameConstants;
		
		public static float Get(string key)
		{
			if (_gameConstants == null) 
			{
				// The service found here is kept for all later calls, so the service locator is
				// queried only once.
				_gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
			}
			
			return _gameConstants.GetNumber(key);
		}
	}

	public class GameConstants : InitializableService, IGameConstants, ITemplateRequester
	{
		private Dictionary<string, float> _gameConstants;
		
		public GameConstants(IMessageBus bus) : base(bus){ }
		
		public override int PriorityNum { get { return 0; } }

		public float GetNumber(string key)
		{
			if (_gameConstants == null || !_gameConstants.ContainsKey(key)) 
			{
				throw new Exception(string.Format("Game Constant '{0}' not found", key));
			}
			
			return _gameConstants[key];
		}
		
			
		protected override void InitializeSelf()
		{
			// Marked ready at once; the values exist only after OnGetGameConstantsResponse has
			// stored the table.
			IsInitializedSelf = true;
		}
		
		protected override void DeInitializeSelf(){
			_gameConstants = null;
			IsInitializedSelf = false;
		}
		
		public ITemplateRequest GetRequest()
		{
			TemplateRequest<Dictionary<string, float>> gcTableRequest = new TemplateRequest<Dictionary<string, float>>(OnGetGameConstantsResponse, "util", "getGameConstantsTable");
			
			return gcTableRequest;
		}

		private void OnGetGameConstantsResponse(Dictionary<string, float> result, bool loadedFromCache)
		{
			_gameConstants = result;
		}
	}
}
