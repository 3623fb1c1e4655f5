using AutoMapper;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation
{
    public static class AutoMapperConfiguration
    {
        public static void Configure()
        {
            Mapper.Initialize(cfg =>
            {
                // Evaluation.Clone copies the template's own values; the form objects are cloned one by one
                cfg.CreateMap<Evaluation, Evaluation>()
                    .ForMember(x => x.Id, o => o.Ignore())
                    .ForMember(x => x.FormObjects, o => o.Ignore());
            });
        }
    }
}
