namespace SqlFunctions
{
	/// <summary>
	/// Maps a sys_* name to a new table object; comparison ignores catalog and schema.
	/// </summary>
	internal sealed class SystemTableFactory
	{
		public SystemTable CreateTable(string catalog, string schema, string table)
		{
			bool flag = StringUtil.sx("sys_catalogs", table);
			SystemTable result;
			if (flag)
			{
				result = new CatalogsTable();
			}
			else
			{
				bool flag2 = StringUtil.sx("sys_schemas", table);
				if (flag2)
				{
					result = new SchemasTable();
				}
				else
				{
					bool flag3 = StringUtil.sx("sys_tables", table);
					if (flag3)
					{
						result = new TablesTable();
					}
					else
					{
						bool flag4 = StringUtil.sx("sys_procedures", table);
						if (flag4)
						{
							result = new ProceduresTable();
						}
						else
						{
							bool flag5 = StringUtil.sx("sys_tablecolumns", table);
							if (flag5)
							{
								result = new TableColumnsView();
							}
							else
							{
								bool flag6 = StringUtil.sx("sys_keycolumns", table);
								if (flag6)
								{
									result = new KeyColumnsView();
								}
								else
								{
									bool flag7 = StringUtil.sx("sys_foreignkeys", table);
									if (flag7)
									{
										result = new ForeignKeysView();
									}
									else
									{
										bool flag8 = StringUtil.sx("sys_procedureparameters", table);
										if (flag8)
										{
											result = new ProcedureParametersView();
										}
										else
										{
											bool flag9 = StringUtil.sx("sys_indexes", table);
											if (flag9)
											{
												result = new IndexesView();
											}
											else
											{
												// Two names lead to the same connection properties
												// view.
												bool flag10 = StringUtil.sx("sys_connection_properties", table) || StringUtil.sx("sys_connection_props", table);
												if (flag10)
												{
													result = new ConnectionPropsView();
												}
												else
												{
													bool flag11 = StringUtil.sx("sys_tableTypes", table);
													if (flag11)
													{
														result = new TableTypesView();
													}
													else
													{
														bool flag12 = StringUtil.sx("sys_sqlinfo", table);
														if (flag12)
														{
															result = new SqlInfoTable();
														}
														else
														{
															bool flag13 = StringUtil.sx("sys_querystats", table);
															if (flag13)
															{
																result = new QueryStatsTable();
															}
															else
															{
																bool flag14 = StringUtil.sx("sys_syncstatus", table);
																if (flag14)
																{
																	result = new SyncStatusTable();
																}
																else
																{
																	bool flag15 = StringUtil.sx("sys_identity", table);
																	if (flag15)
																	{
																		result = new IdentityTable();
																	}
																	else
																	{
																		bool flag16 = StringUtil.sx("sys_options", table);
																		if (flag16)
																		{
																			result = new OptionsTable();
																		}
																		else
																		{
																			bool flag17 = StringUtil.sx("sys_information", table);
																			if (flag17)
																			{
																				result = new InformationTable();
																			}
																			else
																			{
																				// Any name not listed here fails with an error
																				// naming the table, so new tables must be added to
																				// this chain.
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
