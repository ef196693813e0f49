/*
 * Maps a system table name to a new instance of its table class on every call. Only the table
 * argument is examined; catalog and schema are accepted as they are. Names are tested in a fixed
 * sequence, and the first test that holds chooses the class. Two names for connection properties
 * lead to the same class.
 */
namespace SqlFunctions
{
	internal sealed class SystemTableFactory
	{
		public SystemTable CreateTable(string catalog, string schema, string table)
		{
			// Each test passes the literal name first and the requested table second to
			// StringUtil.sx.
			bool flag = StringUtil.sx("sys_catalogs", table);
			SystemTable result;
			if (flag)
			{
				result = new CatalogsTable();
			}
			else
			{
				if (StringUtil.sx("sys_schemas", table))
				{
					result = new SchemasTable();
				}
				else
				{
					if (StringUtil.sx("sys_tables", table))
					{
						result = new TablesTable();
					}
					else
					{
						if (StringUtil.sx("sys_procedures", table))
						{
							result = new ProceduresTable();
						}
						else
						{
							if (StringUtil.sx("sys_tablecolumns", table))
							{
								result = new TableColumnsView();
							}
							else
							{
								if (StringUtil.sx("sys_keycolumns", table))
								{
									result = new KeyColumnsView();
								}
								else
								{
									if (StringUtil.sx("sys_foreignkeys", table))
									{
										result = new ForeignKeysView();
									}
									else
									{
										if (StringUtil.sx("sys_procedureparameters", table))
										{
											result = new ProcedureParametersView();
										}
										else
										{
											if (StringUtil.sx("sys_indexes", table))
											{
												result = new IndexesView();
											}
											else
											{
												// Both sys_connection_properties and
												// sys_connection_props give a ConnectionPropsView.
												if (StringUtil.sx("sys_connection_properties", table) || StringUtil.sx("sys_connection_props", table))
												{
													result = new ConnectionPropsView();
												}
												else
												{
													// This literal is written in mixed case, as
													// sys_tableTypes, unlike the other names.
													if (StringUtil.sx("sys_tableTypes", table))
													{
														result = new TableTypesView();
													}
													else
													{
														if (StringUtil.sx("sys_sqlinfo", table))
														{
															result = new SqlInfoTable();
														}
														else
														{
															if (StringUtil.sx("sys_querystats", table))
															{
																result = new QueryStatsTable();
															}
															else
															{
																if (StringUtil.sx("sys_syncstatus", table))
																{
																	result = new SyncStatusTable();
																}
																else
																{
																	if (StringUtil.sx("sys_identity", table))
																	{
																		result = new IdentityTable();
																	}
																	else
																	{
																		if (StringUtil.sx("sys_options", table))
																		{
																			result = new OptionsTable();
																		}
																		else
																		{
																			if (StringUtil.sx("sys_information", table))
																			{
																				result = new InformationTable();
																			}
																			else
																			{
																				// Any name not listed ends in a LogException
																				// carrying the requested name as the single message
																				// argument. Because this throws inside
																				// FindSystemTable, nothing is added to its cache.
																				throw new LogException("", ErrorFactory.W("The table [{0}] does not exist.", new object[]
																				{
																					table
																				}));
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
