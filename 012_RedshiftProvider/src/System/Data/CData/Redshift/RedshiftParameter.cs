using System; using System.Data; using System.Data.Common; using System.Collections; using System.Collections.ObjectModel; using RedshiftProvider;
namespace System.Data.CData.Redshift
{
  /// <summary>
  /// Represents a parameter and its return value to a <see cref="RedshiftCommand"/> and optionally its mapping to <see cref="DataSet"/> column. This class cannot be inherited.
  /// </summary>
  public class RedshiftParameter : rY, ICloneable
  {
    /// <summary>
    /// Initializes a new instance of CData.RedshiftParameter class.
    /// </summary>
    public RedshiftParameter() : base() { { ResetDbType();        } }
    /// <summary>
    /// Initializes a new instance of the CData.RedshiftParameter class with the specified name and data type.   
    /// </summary>
    /// <param name="name">The name of the parameter to map.</param>
    /// <param name="dbType">One of the DbType values.</param>     
    public RedshiftParameter(string name, DbType dbType                             ) : this()   {              ParameterName= name ; DbType = dbType ; }
    /// <summary>
    /// Initializes a new instance of the RedshiftParameter class with the specified name
    /// and value of an object.
    /// </summary>
    /// <param name="name">The name of the parameter to map.</param>
    /// <param name="value">An <see cref="object"/>.</param>
    public RedshiftParameter(string name, object       value                        ) : this()   {              ParameterName= name ; Value = value ;   }
    /// <summary>
    /// Initializes a new instance of the RedshiftParameter class with the specified name
    /// and an 32-bit signed integer value.
    /// </summary>    
    /// <param name="name">The name of the parameter to map.</param> 
    /// <param name="value">An <see cref="int"/>.</param>
    public RedshiftParameter(string name, int          value                        ) : this()   {              ParameterName= name ; Value = value ;	  }
    /// <summary>   
    /// Initializes a new instance of the RedshiftParameter class with the parameter name, the
    /// DbType, and the value of the new RedshiftParameter.
    /// </summary>
    /// <param name="name">The name of the parameter to map.</param>
    /// <param name="value">An <see cref="object"/>.</param>
    /// <param name="dbType">One of the <see cref="DbType"/> values.</param>
    public RedshiftParameter(string name, object       value  , DbType dbType       ) : this()
    { ParameterName= name; DbType = dbType; if ((DbType.Binary == dbType)) Size= (value == null) ? 0 : ((byte[])value).Length; Value = value;   }
    /// <summary>   
    /// Initializes a new instance of the RedshiftParameter class with the parameter name,
    /// the type of the parameter, and the size of the parameter.
    /// </summary>
    /// <param name="name">The name of the parameter to map.</param>
    /// <param name="dbType">One of the <see cref="DbType"/> values.</param>
    /// <param name="size">The length of the parameter.</param>     
    public RedshiftParameter(string name, DbType dbType, int size                   ) : this(name, dbType                    ) {                                         Size = size; }
    /// <summary>   
    /// Initializes a new instance of the RedshiftParameter class with the parameter name, the
    /// DbType, the size, and the source column name of the new RedshiftParameter.
    /// </summary>
    /// <param name="name">The name of the parameter to map.</param>
    /// <param name="dbType">One of the <see cref="DbType"/> values.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <param name="sourceColumn">The name of the source column.</param>
    public RedshiftParameter(string name, DbType dbType, int size, string sourceColumn) : this(name, dbType                    ) {                           Size = size; SourceColumn = sourceColumn; }
    /// <summary>
    /// Initializes a new instance of the RedshiftParameter class with the parameter name,
    /// the type of the parameter and the Source column name.
    /// </summary>
    /// <param name="name">The name of the parameter to map.</param>
    /// <param name="dbType">One of the <see cref="DbType"/> values. </param> 
    /// <param name="sourceColumn">The name of the source column.</param>
    public RedshiftParameter(string name, DbType dbType,            string sourceColumn) : this(name, dbType                    ) {                                         SourceColumn = sourceColumn; }
    /// <remarks>
    /// Determines wether a SQL string begins with a SQL parameter.
    /// </remarks>
    public   static bool IsParam(string name) {                 return (rY.L(name)); }
    /// <include file='doc\RedshiftParameter.uex' path='docs/method[@name="Clone"]/*' /> 
    public  virtual RedshiftParameter Clone() { RedshiftParameter e = new RedshiftParameter(ParameterName, Value); e.N(DbType, u); e.Direction = Direction; return (e); }
    /// <include file='doc\RedshiftParameter.uex' path='docs/method[@name="ICloneable_Clone"]/*' />
    object ICloneable.                Clone() { object RedshiftParameter; return (RedshiftParameter = (object)Clone()); }

    /// <summary>
    /// Specifies the data type of a field, property, or <see cref="Parameter"/>.
    /// </summary>
    public override DbType          DbType                { get { return f()   ; }     set { this.Q(value); } }
    /// <summary>
    /// Specifies the type of a <see cref="Parameter"/>.
    /// </summary>
    public override ParameterDirection Direction          { get { return K()   ; }     set { i(value);      } }
    /// <summary>
    /// Specifies the type of a parameter is nullable.
    /// </summary>
    public override bool             IsNullable           { get { return j()   ; }     set { w(value);      } }
    /// <summary>
    /// Specifies the name of the parameter.
    /// </summary>
    public override string        ParameterName            { get { return this.L() ;}   set { B(value);      } }
    /// <summary>
    /// Specifies the maximum length of the column which the parameter is mapped.
    /// </summary>
    public override int                         Size        { get { return v()   ; }     set { C(value);      } }
    /// <summary>
    /// Specifies the name of the source column.
    /// </summary>
    public override string                      SourceColumn{ get { return w()   ; }     set { f(value);      } }
    /// <summary>
    /// Specifies null or not-null mapping.
    /// </summary>
    public override bool                        SourceColumnNullMapping 
                                                            { get { return e()   ; }     set { d(value);      } }
    /// <summary>
    /// Specifies the <see cref="DataRowVersion"/> to use when loading <see cref="Value"/>.
    /// </summary>
    public override DataRowVersion              SourceVersion 
                                                            { get { return C()   ; }     set { t(value);      } }      
    /// <summary>
    /// Specifies the value of a parameter.
    /// </summary>
    public override Object                         Value    { get { return d()   ; }     set { o(value);      } }
  }
}
