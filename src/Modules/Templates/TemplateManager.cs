/*
 * Loads every registered template request at start-up, using the cache where it can and the server
 * for the rest. InitializeSelf subscribes to the service's completion event and starts
 * LoadTemplates. LoadTemplates builds one request per provider, one per frame, and sends the
 * uncached ones in a single call. When the answer arrives, ProcessTemplates hands each request its
 * result in the same order and then marks the service initialized. The result list must line up
 * with the uncached requests in the order they were sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Templates
{
    public class TemplateManager : InitializableService, ITemplateManager
    {
        /// <summary>
        /// Being a HashSet, it ignores a provider registered twice. Providers must register before
        /// LoadTemplates iterates the set, or they get no request.
        /// </summary>
        private HashSet<ITemplateRequester> _templateProvider;
        private TemplateService _service;
        private List<ITemplateRequest> _requests;
        private ICoroutineStarter _coroutineStarter;

        public TemplateManager(IMessageBus messageBus, TemplateService service, ICoroutineStarter coroutineStarter) : base(messageBus)
        {
            _templateProvider = new HashSet<ITemplateRequester>();
            _service = service;
            _coroutineStarter = coroutineStarter;
        }
        public override int PriorityNum
        {
            get { return -1; }
        }

        public void RegisterTemplateProvider(ITemplateRequester provider)
        {
            _templateProvider.Add(provider);
        }

        protected override void InitializeSelf()
        {
            // The handler is attached before any request is queued, so the completion cannot
            // arrive unheard.
            _service.getTemplates.OnComplete += getTemplates_onComplete;

            // This list is filled by LoadTemplates and walked again by ProcessTemplates, so both
            // see the same order.
            _requests = new List<ITemplateRequest>();
            _coroutineStarter.StartCoroutine(LoadTemplates());
        }

        private System.Collections.IEnumerator LoadTemplates()
        {
            var wait = new WaitForEndOfFrame();
            foreach (var provider in _templateProvider)
            {
                var request = provider.GetRequest();
                request.TryLoadFromCache();
                _requests.Add(request);
                
                // Each request gets its own frame, with a garbage collection after it, so the work
                // is spread out.
                yield return wait;

                GC.Collect();
            }

            if (_requests.Count > 0)
            {
                // Only uncached requests are sent. This branch runs whenever there is at least one
                // request, so if every request came from the cache an empty list is sent.
                _service.GetTemplates(_requests.Where(e => !e.LoadedFromCache).ToList());
            }

            else
            {
                // With no providers at all there is nothing to wait for, so initialization
                // finishes here.
                IsInitializedSelf = true;
            }
        }

        protected override void DeInitializeSelf()
        {
            _service.getTemplates.OnComplete -= getTemplates_onComplete;
        }

        private void getTemplates_onComplete(TemplateRequestResult obj)
        {
            _coroutineStarter.StartCoroutine(ProcessTemplates(obj));
        }

        private System.Collections.IEnumerator ProcessTemplates(TemplateRequestResult result)
        {
            // i counts only server results, not all requests.
            int i = 0;
            
            var wait = new WaitForEndOfFrame();
            foreach (var request in _requests)
            {
                if (request.LoadedFromCache)
                    request.ProcessResult(null);
                else
                {
                    // For example, if A is cached and B and C are not, B gets result[0] and C gets
                    // result[1], while A is handed null.
                    request.ProcessResult(result[i]);
                    i++;    
                }

                yield return wait;

                GC.Collect();
            }

            yield return wait;
            // Initialization is flagged one frame after the last request has been processed.
            IsInitializedSelf = true;
        }
    }
}
