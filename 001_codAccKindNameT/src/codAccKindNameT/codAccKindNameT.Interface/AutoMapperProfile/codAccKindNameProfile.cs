using AutoMapper;
using codAccKindNameT.Domain;
using codAccKindNameT.Domain.DTOs;

namespace codAccKindNameT.Interface.AutoMapperProfile
{
    public class codAccKindNameProfile : Profile
    {
        protected override void Configure()
        {
            Mapper.CreateMap<codAccKindName, codAccKindNameDTO>(); 
            Mapper.CreateMap<codAccKindNameDTO, codAccKindName>(); 
        }
    }
}
