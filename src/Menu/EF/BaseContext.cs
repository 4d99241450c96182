/*
 * Base Entity Framework context that maps every entity to a table named by a prefix plus the
 * upper-cased class name, in a chosen default schema, and names each column by its upper-cased
 * property name.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using MelsaZo.Models;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.ModelConfiguration;

namespace MelsaZo.Menu.EF
{
    /// <summary>
    /// 数据库context
    /// </summary>
    public class BaseContext : DbContext
    {
        private string schema;
        private string prefix;
        /// <summary>
        /// With no arguments it uses the "DefaultContext" connection setting, schema "dbo" and
        /// prefix "WLN_".
        /// </summary>
        public BaseContext() : this("DefaultContext", "dbo", "WLN_")
        {
        }

        public BaseContext(string connectionSettingName,string schema = "dbo",string prefix = "WLN_") : base(connectionSettingName)
        {
            this.schema = schema;
            this.prefix = prefix;            
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.HasDefaultSchema(this.schema);
            // For example, with prefix "WLN_" the entity Parameter maps to table WLN_PARAMETER;
            // derived contexts can override single types after calling this.
            modelBuilder.Types().Configure(c => c.ToTable(prefix + c.ClrType.Name.ToUpper()));

            modelBuilder.Properties().Configure(d =>
            {
                d.HasColumnName(d.ClrPropertyInfo.Name.ToUpper());
            });
        }
    }
}
