/*
 * Base class for health checks that can run either as a saga step or through IHealthCheckSaga. The
 * constructor sets the saga action to call CheckHealth. CheckHealth supplies an empty context when
 * none is given and hands off to the subclass's DoCheckHealth.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    using DRANOZA.Alvirex.Saga;

    internal abstract class CheckHealthBase : SagaAction ,  IHealthCheckSaga
    {
        protected abstract HealthCheckContext DoCheckHealth(HealthCheckContext context);

        public CheckHealthBase(): base()
        {
            this.DisplayName = this.GetType().Name;
            this.Description = this.GetType().Name;
            // If the saga's ContextObject is not a HealthCheckContext, the as-cast gives null and
            // CheckHealth starts from a fresh context. Ok maps to Succeeded and anything else maps
            // to Failed.
            this.Action = ctx => this.CheckHealth(ctx.ContextObject as HealthCheckContext).Ok ? SagaStatus.Succeeded : SagaStatus.Failed;
        }

        public virtual HealthCheckContext CheckHealth(HealthCheckContext context)
        {
            context = context ?? new HealthCheckContext();
            return this.DoCheckHealth(context);
        }

        public int Priority
        {
            get	
            {
	            return 5;
            }
        }
    }
}
