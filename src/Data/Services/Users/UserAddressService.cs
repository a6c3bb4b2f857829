using System.Collections.Generic;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data.Services.Users
{
    /// <summary>A person's addresses; at most one of them is the default.</summary>
    public class UserAddressService : ServiceBase
    {
        public UserAddressService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<Useraddress_Detail> UserAddressList(int company_id, int person_id)
        {
            return Query<Useraddress_Detail>("select * from user_address where company_id = @company_id and person_id = @person_id order by is_default desc, user_address_id",
                new { company_id, person_id });
        }

        public bool DeleteAddress(int id, int person_id)
        {
            return Execute("delete from user_address where user_address_id = @id and person_id = @person_id", new { id, person_id }) > 0;
        }

        /// <summary>Saves the fields of the person's address; the default changes only through SetdefaultAddress.</summary>
        public bool UpdateAddress(Useraddress_DTO datas, int person_id)
        {
            return Execute("update user_address set name = @name, address = @address, city = @city, postcode = @postcode, country = @country, phone = @phone " +
                "where user_address_id = @user_address_id and person_id = @person_id",
                new { datas.name, datas.address, datas.city, datas.postcode, datas.country, datas.phone, datas.user_address_id, person_id }) > 0;
        }

        /// <summary>Adds the address (or saves it when it has an id) for the person, and makes it the default when is_default.</summary>
        public Useraddress_Detail UpsertAddress(Useraddress_Detail datas, int person_id, int company_id)
        {
            datas.person_id = person_id;
            datas.company_id = company_id;
            if (datas.user_address_id > 0)
                UpdateAddress(datas, person_id);
            else
                datas.user_address_id = Scalar<int>("insert into user_address(company_id, person_id, name, address, city, postcode, country, phone) " +
                    "values (@company_id, @person_id, @name, @address, @city, @postcode, @country, @phone) returning user_address_id", datas);
            if (datas.is_default)
                SetdefaultAddress(datas.user_address_id, person_id);
            return datas;
        }

        /// <summary>Makes that address of the person's the only default one; false when it is not the person's.</summary>
        public bool SetdefaultAddress(int id, int person_id)
        {
            return Execute("update user_address set is_default = (user_address_id = @id) where person_id = @person_id " +
                "and exists (select 1 from user_address where user_address_id = @id and person_id = @person_id)", new { id, person_id }) > 0;
        }
    }
}
