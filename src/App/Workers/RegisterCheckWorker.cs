/*
 * Background worker that runs once a minute and retries registering queued checks through
 * RegisterCheckHelper. The config's FFD version picks the queue: FFD_1_05 uses the V4 queue, and
 * any other value uses the V5 queue. Each run drains the chosen queue, holds back entries sent
 * within the last hour and entries whose registration fails, and puts them back at the end.
 */
using System;
using System.Collections.Generic;
using Plugin.App.Helpers;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.ClientV5.Model;
using Awesome.Iiko.Worker;
using Plugin.App.Models;

namespace Plugin.App.Workers
{
    public class RegisterCheckWorker : BaseWorker
    {
        public RegisterCheckWorker(bool isRun = true)
            : base(nameof(RegisterCheckWorker), TimeSpan.FromMinutes(1), isRun, PluginContext.Logger)
        {
        }

        public override void Elapsed()
        {
            if (PluginContext.Config.FFDVersion == AtolRestClient.Common.Enums.FFDVersion.FFD_1_05)
            {
                List<CheckData<SellDataV4>> list = new List<CheckData<SellDataV4>>();
                // Held-back entries are collected in the list instead of being re-enqueued inside
                // the loop, so this loop never meets the same entry twice in one run.
                while (PluginContext.CheckDataQueueV4.Peek() != null)
                {
                    var element = PluginContext.CheckDataQueueV4.Dequeue();

                    // For example, LastSendDateTime 10:30 and now 11:00 give 11:30 > 11:00, so the
                    // entry waits; at 11:31 it is registered.
                    if (element.LastSendDateTime.AddHours(1) > DateTime.Now)
                    {
                        list.Add(element);
                        continue;
                    }

                    var isSuccess = RegisterCheckHelper.Register(element.SellData, 1, element.IsRefund);
                
                    if (!isSuccess)
                    {
                        list.Add(element);
                    }
                }
                list.ForEach(o => PluginContext.CheckDataQueueV4.Enqueue(o));
                return;
            }
            
            List<CheckData<SellDataV5>> listV5 = new List<CheckData<SellDataV5>>();
            while (PluginContext.CheckDataQueueV5.Peek() != null)
            {
                var element = PluginContext.CheckDataQueueV5.Dequeue();

                if (element.LastSendDateTime.AddHours(1) > DateTime.Now)
                {
                    listV5.Add(element);
                    continue;
                }

                var isSuccess = RegisterCheckHelper.Register(element.SellData, 1, element.IsRefund);
                
                if (!isSuccess)
                {
                    listV5.Add(element);
                }
            }
            listV5.ForEach(o => PluginContext.CheckDataQueueV5.Enqueue(o));
        }
    }
}
