using System.Collections.Generic;
using DRANOZA.Alvirex.Saga;
using Xunit;

namespace DRANOZA.Parnian.Tests.Core
{
    public class SagaTests
    {
        readonly List<string> calls = new List<string>();

        SagaAction Step(string name, SagaStatus commitResult = SagaStatus.Success, SagaImportanceLevel level = SagaImportanceLevel.Mandatory)
        {
            return new SagaAction().Configure(x =>
            {
                x.Name = name;
                x.Level = level;
                x.Action = ctx =>
                {
                    var operation = x.GetOperation(ctx);
                    calls.Add((operation == SagaOperations.Commit ? "Commit" : operation == SagaOperations.Rollback ? "Rollback" : "Verify") + ":" + name);
                    return operation == SagaOperations.Commit ? commitResult : SagaStatus.Success;
                };
            });
        }

        [Fact]
        public void Commit_and_verify_run_in_order_and_rollback_in_reverse()
        {
            var saga = new SagaAction().AddAction(Step("A")).AddAction(Step("B")).AddAction(Step("C"));

            Assert.True(saga.ExecuteAsBoolean());
            Assert.True(saga.ExecuteAsBoolean(x => x.Operation = SagaOperations.Verify));
            Assert.True(saga.ExecuteAsBoolean(x => x.Operation = SagaOperations.Rollback));

            Assert.Equal(new[] { "Commit:A", "Commit:B", "Commit:C", "Verify:A", "Verify:B", "Verify:C",
                "Rollback:C", "Rollback:B", "Rollback:A" }, calls);
        }

        [Fact]
        public void A_failed_mandatory_step_stops_the_commit_and_rolls_back_the_done_steps()
        {
            var saga = new SagaAction()
                .AddAction(Step("A"))
                .AddAction(Step("Optional", SagaStatus.Failed, SagaImportanceLevel.Optional))
                .AddAction(Step("B", SagaStatus.Failed))
                .AddAction(Step("C"));

            Assert.False(saga.ExecuteAsBoolean());

            Assert.Equal(new[] { "Commit:A", "Commit:Optional", "Commit:B", "Rollback:A" }, calls);
            Assert.Equal(SagaStatus.Failed, saga.Status);
            Assert.Equal(new[] { "B" }, saga.GetFailedActions(true).ConvertAll(x => x.Name));
            Assert.Equal(new[] { "C" }, saga.GetNotRunActions().ConvertAll(x => x.Name));
        }

        [Fact]
        public void Reverse_mode_turns_a_step_round()
        {
            var saga = new SagaAction().AddAction(Step("A")).AddAction(Step("B").Configure(x => x.ReverseMode = true));
            saga.Execute(x => { });
            Assert.Equal(new[] { "Commit:A", "Rollback:B" }, calls);
        }
    }
}
