using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NortaZa;
using NortaZa.iPoker.Model;
using Documents;
using NortaZa.Helpers;
using Formatting;
using Hv7TiffG7E34ljfZZNy;
using CommonServiceLocator;
using IdentityCaching;
using Messages;
using Action = NortaZa.iPoker.Model.Action;
using Log2 = Diagnostics2.Log2;
using LogSource = Errors.LogSource;
using RegistrationProduct = RegistrationState.RegistrationProduct;
using ReportEntry = EntryModels.ReportEntry;
using Street = HandHistories.Objects.Cards.Street;
using StringTable = Resources.StringTable;
namespace HandHistoryImport
{
	internal class HandHistoryConverter : ConverterBase
	{
		public HandHistoryConverter()
		{
			this.actionNumber = 1;
			// Holds 10 only until CreatePlayers reads the real table size. BuildDocument later
			// stores the parsed value.
			this.maxSeats = 10;
			// Table size to per-seat position on a 10-seat layout. Example: heads-up seats 1 and 2
			// become 3 and 8. Sizes without an entry (5, 7, 10) keep their seat numbers.
			this.seatMaps = new Dictionary<int, Dictionary<int, int>>
			{
				{
					2,
					new Dictionary<int, int>
					{
						{
							1,
							3
						},
						{
							2,
							8
						}
					}
				},
				{
					3,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							3
						},
						{
							3,
							5
						}
					}
				},
				{
					4,
					new Dictionary<int, int>
					{
						{
							1,
							2
						},
						{
							2,
							4
						},
						{
							3,
							7
						},
						{
							4,
							9
						}
					}
				},
				{
					6,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							3
						},
						{
							3,
							5
						},
						{
							4,
							6
						},
						{
							5,
							8
						},
						{
							6,
							10
						}
					}
				},
				{
					8,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							2
						},
						{
							3,
							4
						},
						{
							4,
							5
						},
						{
							5,
							6
						},
						{
							6,
							7
						},
						{
							7,
							9
						},
						{
							8,
							10
						}
					}
				},
				{
					9,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							2
						},
						{
							3,
							3
						},
						{
							4,
							4
						},
						{
							5,
							5
						},
						{
							6,
							6
						},
						{
							7,
							8
						},
						{
							8,
							9
						},
						{
							9,
							10
						}
					}
				}
			};
			DataBase data = AppSettings.GetDatabase();
			this.outputFormat = AppSettings.GetOutputFormat();
			this.handIdentityService = ServiceLocator.Current.GetInstance<IHandIdentityService>();
			this.textTransformer = ServiceLocator.Current.GetInstance<ITextTransformer>();
			this.shownCards = new Dictionary<int, string>();
			this.uncalledBets = new Dictionary<int, decimal>();
			this.tableNameResolver = ServiceLocator.Current.GetInstance<ITableNameResolver>(ParserFactory.GetOutputFileName(data, this.outputFormat));
		}

		public string HandId()
		{
			return this.handId;
		}

		private void SetHandId(string value)
		{
			this.handId = value;
		}

		public bool IsInitialized()
		{
			return this.isInitialized;
		}

		private void SetInitialized(bool value)
		{
			this.isInitialized = value;
		}

		public void Initialize(string xml)
		{
			// Any failure is logged and leaves IsInitialized false, which makes BuildDocument
			// return null.
			try
			{
				XDocument doc = XDocument.Parse(xml);

				this.tableElement = XmlHelpers.FindElement(doc, StringTable.GetString(31314));
				this.handElement = XmlHelpers.FindElement(doc, StringTable.GetString(31342));
				this.eventsElement = XmlHelpers.FindElement(doc, StringTable.GetString(31364));
				this.SetHandId(this.handElement.Attribute(StringTable.GetString(29856)).Value);
				this.isTournament = (this.tableElement != null && this.tableElement.Attribute(StringTable.GetString(31382)) != null && this.tableElement.Attribute(StringTable.GetString(31382)).Value.Equals(StringTable.GetString(30068), StringComparison.InvariantCultureIgnoreCase));
				this.gameInfoElement = (this.isTournament ? XmlHelpers.GetDescendant(this.tableElement, StringTable.GetString(31420)) : XmlHelpers.GetDescendant(this.tableElement, StringTable.GetString(31394)));
				if (!this.isTournament)
				{
					XAttribute xattribute = this.gameInfoElement.Attribute(StringTable.GetString(31454));
					this.isFastFold = (xattribute != null && xattribute.Value.Equals(StringTable.GetString(2162), StringComparison.OrdinalIgnoreCase));
				}
				XAttribute xattribute2 = this.gameInfoElement.Attribute(StringTable.GetString(31478));
				// Either of two attribute values marks a multi-board table. The second attribute
				// is checked only if the first does not match.
				this.hasMultipleBoards = (xattribute2 != null && (xattribute2.Value.Equals(StringTable.GetString(31502), StringComparison.OrdinalIgnoreCase) || xattribute2.Value.Equals(StringTable.GetString(31542), StringComparison.OrdinalIgnoreCase)));
				if (!this.hasMultipleBoards)
				{
					XAttribute xattribute3 = this.gameInfoElement.Attribute(StringTable.GetString(31570));
					this.hasMultipleBoards = (xattribute3 != null && xattribute3.Value.Equals(StringTable.GetString(2162), StringComparison.OrdinalIgnoreCase));
				}
				if (!this.IsHandComplete())
				{
					Log2.Info(LogSource.GetCurrentMethod(), string.Format(StringTable.GetString(31594), this.HandId()));
				}
				else if (this.isTournament && !FrmRegistration.ffKiMpONgh(RegistrationProduct.Tournaments))
				{
					Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(31698));
				}
				else if (!this.isTournament && !FrmRegistration.ffKiMpONgh(RegistrationProduct.Cash))
				{
					Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(31798));
				}
				else
				{
					this.SetInitialized(true);
				}
			}
			catch (Exception ex)
			{
				Log2.Error(LogSource.GetCurrentMethod(), this, StringTable.GetString(31886), ex);
			}
		}

		public void SetButtonElement(XElement buttonElement)
		{
			this.buttonElement = buttonElement;
		}

		public PageDocument BuildDocument()
		{
			// Returns null for uninitialized hands and for any failure while building.
			if (!this.IsInitialized())
			{
				return null;
			}
			PageDocument result;
			try
			{
				// Must be set before CreateHandHistory, which reads it for the session code, table
				// name and tournament code.
				this.reportEntry = this.CreateReportEntry();
				HandHistory handHistoryObject = this.CreateHandHistory();
				this.CompleteHandHistory(handHistoryObject);
				string value = HandHistorySerializer.Serialize<HandHistory>(handHistoryObject, Encoding.UTF8);
				PageDocument pageDocument = new PageDocument();
				pageDocument.SetContent(value);
				pageDocument.SetTitle(this.GetFileTitle(handHistoryObject));
				pageDocument.SetName(this.tableElement.Attribute(StringTable.GetString(32010)).Value);
				pageDocument.SetNeedsTransform(this.heroEliminated);
				pageDocument.SetSyncTitle(handHistoryObject.General.IsWindfall);
				// ArticleId is null when the hand has no game.
				pageDocument.SetArticleId((handHistoryObject.Games.FirstOrDefault<Game>() == null) ? null : handHistoryObject.Games.FirstOrDefault<Game>().GameCode.ToString());
				pageDocument.SetRevision(this.maxSeats);
				result = pageDocument;
			}
			catch (Exception ex)
			{
				Log2.Error(LogSource.GetCurrentMethod(), this, StringTable.GetString(32018), ex);
				result = null;
			}
			return result;
		}

		private void CompleteHandHistory(HandHistory handHistory)
		{
			Game game = handHistory.Games.FirstOrDefault<Game>();
			// This requires round 1 (the pocket-cards round) to exist. Otherwise the lookup
			// returns null, the loop throws, and BuildDocument returns null.
			foreach (Cards item in game.Rounds.FirstOrDefault((Round r) => r.No == 1).Cards)
			{
				if (this.shownCards.ContainsKey(item.Seat))
				{
					item.Value = this.shownCards[item.Seat];
				}
			}
			// Win amounts add up, so a seat listed more than once gets the sum. Seats without a
			// player are ignored.
			foreach (XElement xelement in this.eventsElement.Elements(StringTable.GetString(32070)).Descendants(StringTable.GetString(32088)))
			{
				int seat = int.Parse(xelement.Attribute(StringTable.GetString(32104)).Value);
				decimal num = decimal.Parse(xelement.Attribute(StringTable.GetString(32116)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
				if (this.playersBySeat.ContainsKey(seat))
				{
					this.playersBySeat[seat].Win += num;
				}
			}
			var source = (from a in game.Rounds.SelectMany((Round r) => r.Actions)
			group a by a.SeatNumber into g
			select new
			{
				Seat = g.Key,
				Actions = g.ToArray<Action>()
			}).ToArray();
			List<Player> list = new List<Player>();
			foreach (var seatActions in source)
			{
				// Bet must be computed before AddHeroFold, which compares hero.Bet with Chips and
				// with other players' bets.
				decimal bet = seatActions.Actions.Sum((Action a) => a.Sum);
				this.playersBySeat[seatActions.Seat].Bet = bet;
				// A player who put all their chips in and won nothing busted in this hand. For
				// hero this sets heroEliminated. Other players go into the list used for the check
				// below.
				if (this.isTournament && !this.heroEliminated && this.playersBySeat[seatActions.Seat].Bet != 0m && this.playersBySeat[seatActions.Seat].Bet == this.playersBySeat[seatActions.Seat].Chips && this.playersBySeat[seatActions.Seat].Win == 0m)
				{
					if (this.playersBySeat[seatActions.Seat].IsHero)
					{
						this.heroEliminated = true;
					}
					else
					{
						list.Add(this.playersBySeat[seatActions.Seat]);
					}
				}
			}
			if (this.isFastFold)
			{
				this.AddHeroFold(game);
			}
			// The flag is also set when only one seat is left that did not bust here. Hero never
			// enters the list, so that seat is normally hero's.
			if (this.isTournament && !this.heroEliminated && this.playersBySeat.Count - list.Count == 1)
			{
				this.heroEliminated = true;
			}
			// The order matters. Rotation works on zero-based seats, then the increment makes them
			// one-based, and only then is the seat map applied, because its keys start at 1.
			this.RotateSeats(game.General.Players);
			foreach (Player player in game.General.Players)
			{
				if (player.IsHero)
				{
					handHistory.General.Nickname = player.Name;
				}
				player.Seat++;
				// Used only for BodogPoker output and only for table sizes with a map. After the
				// increment, each seat must lie in 1..maxSeats or the lookup throws.
				if (this.outputFormat == OutputFormat.BodogPoker && this.seatMaps.ContainsKey(this.maxSeats))
				{
					player.Seat = this.seatMaps[this.maxSeats][player.Seat];
				}
			}
			if (!this.isTournament)
			{
				// Cash game types are extended with two attributes from this table child.
				XElement xelement2 = XmlHelpers.GetDescendant(this.tableElement, StringTable.GetString(32132));
				string arg = xelement2.Attribute(StringTable.GetString(32156)).Value;
				string arg2 = xelement2.Attribute(StringTable.GetString(32180)).Value;
				handHistory.General.GameType = string.Format(StringTable.GetString(32206), handHistory.General.GameType, arg, arg2);
			}
			this.AdjustRaiseAmounts(game.Rounds);
		}

		private bool IsHandComplete()
		{
			bool hasCards = false;
			bool hasResult = false;
			foreach (XElement node in this.eventsElement.Nodes())
			{
				if (node.Name.LocalName.Equals(StringTable.GetString(32236), StringComparison.OrdinalIgnoreCase))
				{
					hasCards = true;
				}
				if (node.Name.LocalName.Equals(StringTable.GetString(32254), StringComparison.OrdinalIgnoreCase) || node.Name.LocalName.Equals(StringTable.GetString(32070), StringComparison.OrdinalIgnoreCase))
				{
					hasResult = true;
				}
			}
			// With cards but no result event, the hand counts as complete only for fast-fold
			// tables.
			if (hasCards && !hasResult)
			{
				return this.isFastFold;
			}
			return hasCards && hasResult;
		}

		private ReportEntry CreateReportEntry()
		{
			string value = string.Empty;
			ReportEntry result = new ReportEntry();
			if (this.isTournament)
			{
				XAttribute xattribute = this.handElement.Attribute(StringTable.GetString(32272));
				if (xattribute != null)
				{
					value = ((xattribute.Value.Length < 17) ? xattribute.Value : xattribute.Value.Substring(xattribute.Value.Length - 16));
				}
				result.SetEntryDescription(this.gameInfoElement.Attribute(StringTable.GetString(30116)).Value);
				result.SetEntryNotes(this.gameInfoElement.Attribute(StringTable.GetString(31382)).Value);
				XElement xelement = XmlHelpers.FindDescendant(this.handElement, StringTable.GetString(32294));
				if (xelement != null)
				{
					result.SetEntryFooter(xelement.Attribute(StringTable.GetString(32326)).Value);
					string arg = this.gameInfoElement.Attribute(StringTable.GetString(32348))?.Value;
					string text = this.gameInfoElement.Attribute(StringTable.GetString(31382))?.Value;
					XElement xelement2 = ServiceLocator.Current.GetInstance<CacheBase>().FindTournament(result.GetEntryDescription(), result.GetEntryFooter(), arg);
					if (xelement2 != null && xelement2.Attribute(StringTable.GetString(32010)) != null)
					{
						result.SetDisplayName(this.handIdentityService.GetNumericId(xelement2.Attribute(StringTable.GetString(32010)).Value).ToString());
					}
					else if (!string.IsNullOrEmpty(text) && !text.Equals(StringTable.GetString(32362), StringComparison.OrdinalIgnoreCase))
					{
						Log2.Warn(LogSource.GetCurrentMethod(), this, StringTable.GetString(32404) + result.GetEntryDescription() + StringTable.GetString(32470) + result.GetEntryFooter() + StringTable.GetString(4660) + arg + StringTable.GetString(32480));
					}
				}
			}
			if (string.IsNullOrEmpty(value))
			{
				value = this.tableElement.Attribute(StringTable.GetString(32010)).Value;
			}
			result.SetEntryKey(this.handIdentityService.GetNumericId(value).ToString());
			result.SetEntryTitle(this.GetTableTitle());
			if (this.isTournament)
			{
				ReportEntry existingEntry = this.handIdentityService.FindKey(result);
				// If the service already has an entry whose display name differs, the stored value
				// replaces the new one. This keeps hands already written under the same value.
				if (existingEntry != null && existingEntry.GetDisplayName() != result.GetDisplayName())
				{
					Log2.Warn(LogSource.GetCurrentMethod(), this, string.Concat(new string[]
					{
						StringTable.GetString(32486),
						result.GetDisplayName(),
						StringTable.GetString(32540),
						result.GetEntryDescription(),
						StringTable.GetString(32470),
						result.GetEntryFooter(),
						StringTable.GetString(4660),
						result.GetEntryTitle(),
						StringTable.GetString(32582),
						existingEntry.GetDisplayName(),
						StringTable.GetString(32636)
					}));
					result.SetDisplayName(existingEntry.GetDisplayName());
				}
			}
			return result;
		}

		private HandHistory CreateHandHistory()
		{
			// CreateGeneral must run first. It sets limitType through GetGameType, which
			// AddHeroFold uses later. Both calls read reportEntry, so BuildDocument must create
			// that beforehand.
			General general = this.CreateGeneral();
			List<Game> games = new List<Game>
			{
				this.CreateGame()
			};
			return new HandHistory
			{
				SessionCode = this.reportEntry.GetEntryKey(),
				General = general,
				Games = games
			};
		}

		private General CreateGeneral()
		{
			string text = StringTable.GetString(32668);
			string text2 = StringTable.GetString(32668);
			string tournamentName = this.GetTournamentName();
			string tableName = this.tableNameResolver.FormatEntry(this.reportEntry);
			General general = new General
			{
				UncalledBetEnabled = true,
				Mode = StringTable.GetString(32674),
				GameType = this.GetGameType(),
				TableName = tableName,
				StartDate = this.GetStartDate(),
				Duration = StringTable.GetString(32686),
				Nickname = AppSettings.GetHeroName(),
				BuyIn = text,
				Currency = Currency.USD,
				TotalBuyIn = text2
			};
			if (this.isTournament)
			{
				if (this.gameInfoElement.Attribute(StringTable.GetString(32348)) != null && this.gameInfoElement.Attribute(StringTable.GetString(32696)) != null)
				{
					string value = this.gameInfoElement.Attribute(StringTable.GetString(32696)).Value;
					decimal num;
					decimal.TryParse(this.gameInfoElement.Attribute(StringTable.GetString(32348)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture, out num);
					decimal value2;
					decimal.TryParse(value, NumberStyles.Currency, CultureInfo.InvariantCulture, out value2);
					// Buy-in equals the first amount minus the second. Example: 11 and 1 give 10.
					// A nonzero third amount is subtracted as well, so 5 would leave 5. Unparsable
					// amounts count as 0 without an error.
					decimal num2 = num - value2;
					decimal num3;
					if (this.gameInfoElement.Attribute(StringTable.GetString(32706)) != null && decimal.TryParse(this.gameInfoElement.Attribute(StringTable.GetString(32706)).Value, NumberStyles.Number, CultureInfo.InvariantCulture, out num3) && num3 != 0m)
					{
						num2 -= num3;
						text = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32732), new object[]
						{
							num2,
							num3,
							value2
						});
					}
					else
					{
						text = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32764), num2, value2);
					}
					text2 = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32786), num);
				}
				else if (!string.IsNullOrEmpty(tournamentName))
				{
					XElement xelement = ServiceLocator.Current.GetInstance<CacheBase>().FindTournament(tournamentName, null, null);
					if (xelement != null)
					{
						Log2.Warn(LogSource.GetCurrentMethod(), this, string.Concat(new string[]
						{
							StringTable.GetString(32798),
							this.reportEntry.GetEntryDescription(),
							StringTable.GetString(32854),
							this.reportEntry.GetEntryTitle(),
							StringTable.GetString(32854),
							this.reportEntry.GetDisplayName(),
							StringTable.GetString(32866)
						}));
						string text3 = (xelement.Attribute(StringTable.GetString(32944)) != null) ? xelement.Attribute(StringTable.GetString(32944)).Value : StringTable.GetString(32668);
						string text4 = (xelement.Attribute(StringTable.GetString(32696)) != null) ? xelement.Attribute(StringTable.GetString(32696)).Value : StringTable.GetString(32668);
						string text5 = (xelement.Attribute(StringTable.GetString(32348)) != null) ? xelement.Attribute(StringTable.GetString(32348)).Value : StringTable.GetString(32668);
						decimal num4;
						// An unparsable total is replaced with the default text rather than
						// written as it was read.
						if (!decimal.TryParse(text5, NumberStyles.Currency, CultureInfo.InvariantCulture, out num4))
						{
							text5 = StringTable.GetString(32668);
						}
						text = string.Format(StringTable.GetString(32764), text3, text4);
						text2 = string.Format(StringTable.GetString(32786), text5);
					}
				}
				general.TournamentName = tournamentName;
				// Falls back to the entry key when no display name was set.
				general.TournamentCode = (this.reportEntry.GetDisplayName() ?? this.reportEntry.GetEntryKey());
				general.BuyIn = text;
				general.TotalBuyIn = text2;
				// tournamentName comes straight from the attribute, so tournaments must carry it
				// or this throws.
				general.IsWindfall = (tournamentName.IndexOf(StringTable.GetString(32964), StringComparison.OrdinalIgnoreCase) >= 0);
				XElement xelement2 = XmlHelpers.FindDescendant(this.handElement, StringTable.GetString(32984));
				if (xelement2 != null && xelement2.Attribute(StringTable.GetString(33006)) != null)
				{
					general.TotalPrizePool = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32786), xelement2.Attribute(StringTable.GetString(33006)).Value);
				}
			}
			return general;
		}

		private NortaZa.iPoker.Model.Game CreateGame()
		{
			ulong number;
			// A hand id that is not an unsigned integer throws. BuildDocument catches the
			// exception and returns null for this hand.
			if (!ulong.TryParse(this.handElement.Attribute(StringTable.GetString(29856)).Value, out number))
			{
				throw new InvalidOperationException(string.Format(StringTable.GetString(33028), this.handElement.Attribute(StringTable.GetString(29856)).Value));
			}
			this.handIdentityService.AddId(this.reportEntry, number);
			// The object initializer runs in order. CreateGameGeneral fills playersBySeat through
			// CreatePlayers, and CreateRounds needs that, so these two assignments must not be
			// swapped.
			return new NortaZa.iPoker.Model.Game
			{
				GameCode = number,
				General = this.CreateGameGeneral(),
				Rounds = this.CreateRounds()
			};
		}

		private GameGeneral CreateGameGeneral()
		{
			string text = this.handElement.Attribute(StringTable.GetString(33102)).Value;
			long arg;
			if (!long.TryParse(text, out arg))
			{
				throw new InvalidOperationException(string.Format(StringTable.GetString(33126), text));
			}
			DateTime d = UnixTimeConverter.ToDateTime(arg);
			List<Player> list = this.CreatePlayers();
			return new GameGeneral
			{
				StartDate = this.ApplyTimeZone(d),
				Players = list
			};
		}

		private List<Round> CreateRounds()
		{
			List<Round> list = new List<Round>();
			int num = 0;
			Round round = new Round
			{
				No = num++,
				Actions = new List<Action>()
			};
			list.Add(round);
			Street street = Street.Preflop;
			foreach (XElement xelement in this.eventsElement.Nodes())
			{
				// Round 0 collects actions before the pocket cards. Each first street event opens
				// the next round (1 pocket, 2 flop, 3 turn, 4 river), and every action goes to the
				// newest round.
				if (xelement.Name.LocalName.Equals(StringTable.GetString(33196)))
				{
					// Pocket cards are taken once. A pocket event after round 0 is logged and
					// ignored.
					if (round.No > 0)
					{
						Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33224), street));
					}
					else
					{
						List<Cards> cards = (from seatElement in xelement.Descendants(StringTable.GetString(33322))
						select new
						{
							seatElement = seatElement,
							seat = int.Parse(seatElement.Attribute(StringTable.GetString(32010)).Value)
						} into a
						let cardsText = string.Join(StringTable.GetString(34222), from x in a.seatElement.Descendants(StringTable.GetString(34228))
						select x.Value)
						orderby a.seat
						select new Cards
						{
							Player = this.playersBySeat[a.seat].Name,
							Seat = a.seat,
							Type = CardsType.Pocket,
							Value = this.textTransformer.Transform(cardsText).Replace(StringTable.GetString(34584), StringTable.GetString(34592))
						}).ToList<Cards>();
						round = new Round
						{
							No = num++,
							Cards = cards,
							Actions = new List<Action>()
						};
						list.Add(round);
					}
				}
				else if (xelement.Name.LocalName.Equals(StringTable.GetString(33334)))
				{
					if (street >= Street.Flop)
					{
						// On multi-board tables, a repeated board is added to the existing round
						// 2. On other tables the repeat is only logged and dropped.
						if (this.hasMultipleBoards)
						{
							Round round2 = list.FirstOrDefault((Round r) => r.No == 2);
							if (round2 != null)
							{
								Cards value = this.CreateBoardCards(xelement, CardsType.Flop);
								round2.Cards.Add(value);
							}
						}
						else
						{
							Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33360), street));
						}
					}
					else
					{
						street = Street.Flop;
						round = new Round
						{
							No = num++,
							Cards = new List<Cards>
							{
								this.CreateBoardCards(xelement, CardsType.Flop)
							},
							Actions = new List<Action>()
						};
						list.Add(round);
					}
				}
				else if (xelement.Name.LocalName.Equals(StringTable.GetString(33456)))
				{
					if (street >= Street.Turn)
					{
						if (this.hasMultipleBoards)
						{
							Round round2 = list.FirstOrDefault((Round r) => r.No == 3);
							if (round2 != null)
							{
								Cards value2 = this.CreateBoardCards(xelement, CardsType.Turn);
								round2.Cards.Add(value2);
							}
						}
						else
						{
							Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33482), street));
						}
					}
					else
					{
						street = Street.Turn;
						round = new Round
						{
							No = num++,
							Cards = new List<Cards>
							{
								this.CreateBoardCards(xelement, CardsType.Turn)
							},
							Actions = new List<Action>()
						};
						list.Add(round);
					}
				}
				else if (xelement.Name.LocalName.Equals(StringTable.GetString(33578)))
				{
					if (street >= Street.River)
					{
						if (this.hasMultipleBoards)
						{
							Round round2 = list.FirstOrDefault((Round r) => r.No == 4);
							if (round2 != null)
							{
								Cards value3 = this.CreateBoardCards(xelement, CardsType.River);
								round2.Cards.Add(value3);
							}
						}
						else
						{
							Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33606), street));
						}
					}
					else
					{
						street = Street.River;
						round = new Round
						{
							No = num++,
							Cards = new List<Cards>
							{
								this.CreateBoardCards(xelement, CardsType.River)
							},
							Actions = new List<Action>()
						};
						list.Add(round);
					}
				}
				else
				{
					Action action = this.ParseAction(xelement);
					if (action != null)
					{
						// A straddle carrying dead money is split in two. A BB action for the dead
						// amount takes the straddle's number, and the straddle is renumbered after
						// it so the BB comes first. For BodogPoker, GetActionType already maps
						// straddles to BB, so this split never runs there.
						if (action.Type == ActionType.Straddle && action.Dead > 0m)
						{
							round.Actions.Add(new Action
							{
								No = action.No,
								Type = ActionType.BB,
								SeatNumber = action.SeatNumber,
								Player = this.playersBySeat[action.SeatNumber].Name,
								Sum = action.Dead
							});
							action.No = this.actionNumber++;
						}
						round.Actions.Add(action);
					}
				}
			}
			return list;
		}

		private List<Player> CreatePlayers()
		{
			XElement xelement = XmlHelpers.GetDescendant(this.handElement, StringTable.GetString(33704));
			this.maxSeats = int.Parse(xelement.Attribute(StringTable.GetString(33718)).Value);
			int dealerSeat = int.Parse(xelement.Attribute(StringTable.GetString(33734)).Value);
			// Without the hero attribute the value is -1, which matches no seat, so no player is
			// hero.
			int heroSeat = (xelement.Attribute(StringTable.GetString(33750)) != null) ? int.Parse(xelement.Attribute(StringTable.GetString(33750)).Value) : -1;
			List<Player> list = (from seatNode in xelement.Descendants(StringTable.GetString(33322))
			join activeSeat in XmlHelpers.GetDescendant(this.eventsElement, StringTable.GetString(33758)).Descendants(StringTable.GetString(33322)) on seatNode.Attribute(StringTable.GetString(32010)).Value equals activeSeat.Attribute(StringTable.GetString(32010)).Value into gj
			let seat = int.Parse(seatNode.Attribute(StringTable.GetString(32010)).Value)
			where seatNode.HasElements
			select new Player
			{
				// Seats without a name get a name from the table attribute and the one-based seat,
				// since source seats count from zero.
				Seat = seat,
				Name = (XmlHelpers.GetDescendant(seatNode, StringTable.GetString(55408)).Attribute(StringTable.GetString(55432)) == null) ? this.handIdentityService.GetText(this.tableElement.Attribute(StringTable.GetString(32010)).Value, seat + 1) : HandHistoryConverter.CleanName(XmlHelpers.GetDescendant(seatNode, StringTable.GetString(55408)).Attribute(StringTable.GetString(55432)).Value),
				Chips = decimal.Parse(XmlHelpers.GetDescendant(seatNode, StringTable.GetString(55452)).Attribute(StringTable.GetString(55466)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture),
				Dealer = (seat == dealerSeat),
				IsHero = (heroSeat == seat)
			}).ToList<Player>();
			// ToDictionary throws on a duplicate seat. Players are looked up by source seat
			// throughout the conversion.
			this.playersBySeat = list.ToDictionary((Player x) => x.Seat);
			return list;
		}

		private string GetTableTitle()
		{
			return this.tableElement.Attribute(StringTable.GetString(30104)).Value;
		}

		private string GetTournamentName()
		{
			if (!this.isTournament)
			{
				return null;
			}
			return this.gameInfoElement.Attribute(StringTable.GetString(30116)).Value;
		}

		private string GetGameType()
		{
			this.limitType = HandHistoryConverter.ParseLimit(this.gameInfoElement.Attribute(StringTable.GetString(33784)).Value);
			string arg = HandHistoryConverter.ParseGame(this.gameInfoElement.Attribute(StringTable.GetString(33796)).Value);
			return string.Format(StringTable.GetString(33810), this.limitType, arg);
		}

		private static string ParseLimit(string limit)
		{
			if (limit == StringTable.GetString(33828) || limit == StringTable.GetString(33854))
			{
				return StringTable.GetString(11598);
			}
			if (limit == StringTable.GetString(33882) || limit == StringTable.GetString(33906) || limit == StringTable.GetString(33930))
			{
				return StringTable.GetString(11558);
			}
			if (limit == StringTable.GetString(33944))
			{
				return StringTable.GetString(11572);
			}
			// Unknown limits are logged and fall back to the first limit result.
			Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(33976) + limit);
			return StringTable.GetString(11598);
		}

		private static string ParseGame(string game)
		{
			if (game == StringTable.GetString(34036))
			{
				return StringTable.GetString(34078);
			}
			if (game == StringTable.GetString(34056))
			{
				return StringTable.GetString(34086);
			}
			// Unknown games are logged and fall back to a default name.
			Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(34094) + game);
			return StringTable.GetString(34156);
		}

		private DateTime GetStartDate()
		{
			DateTime arg = UnixTimeConverter.ToDateTime(long.Parse(this.handElement.Attribute(StringTable.GetString(33102)).Value));
			return this.ApplyTimeZone(arg);
		}

		private DateTime ApplyTimeZone(DateTime date)
		{
			ComboBoxItemTimeZone timeZoneOffset = AppSettings.GetTimeZoneOffset();
			// The configured offset is added as it is. With no setting, the time stays as
			// converted.
			if (timeZoneOffset != null)
			{
				date = date.Add(timeZoneOffset.Value);
			}
			return date;
		}

		private Action ParseAction(XElement actionElement)
		{
			if (!actionElement.Name.LocalName.Equals(StringTable.GetString(34170)))
			{
				return null;
			}
			// Only the first child node decides the action. If it is not an element (text or
			// comment), the event is skipped.
			XElement xelement = actionElement.FirstNode as XElement;
			if (xelement == null)
			{
				return null;
			}
			int num = int.Parse(actionElement.Attribute(StringTable.GetString(32104)).Value);
			string name = xelement.Name.LocalName;
			// The first shown-cards event per seat wins, and later ones are ignored.
			// CompleteHandHistory copies these values into the pocket cards of round 1.
			if (name.Equals(StringTable.GetString(34198)) || (name.Equals(StringTable.GetString(34210)) && xelement.HasElements))
			{
				string text = string.Join(StringTable.GetString(34222), actionElement.Descendants(StringTable.GetString(34228)).Select((XElement x) => x.Value).ToArray<string>());
				if (!string.IsNullOrEmpty(text))
				{
					string value = this.textTransformer.Transform(text);
					if (!this.shownCards.ContainsKey(num))
					{
						this.shownCards.Add(num, value);
					}
				}
			}
			// Uncalled amounts are added up per seat before the type check. They are therefore
			// kept even when the element maps to no action. AddHeroFold reads them.
			if (name.Equals(StringTable.GetString(34240)))
			{
				decimal valueToAdd = decimal.Parse(xelement.Attribute(StringTable.GetString(32116)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
				if (!this.uncalledBets.ContainsKey(num))
				{
					this.uncalledBets.Add(num, valueToAdd);
				}
				else
				{
					this.uncalledBets[num] += valueToAdd;
				}
			}
			ActionType actionType = this.GetActionType(name);
			if (actionType == ActionType.Undefined)
			{
				return null;
			}
			if (!this.playersBySeat.ContainsKey(num))
			{
				Log2.Error(LogSource.GetCurrentMethod(), string.Format(StringTable.GetString(34266), num));
			}
			decimal num2 = 0m;
			if (xelement.Attribute(StringTable.GetString(32116)) != null)
			{
				num2 = decimal.Parse(xelement.Attribute(StringTable.GetString(32116)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
			}
			decimal num3 = 0m;
			if (xelement.Attribute(StringTable.GetString(34334)) != null)
			{
				num3 = decimal.Parse(xelement.Attribute(StringTable.GetString(34334)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
			}
			// A big-blind entry with neither an amount nor dead money is dropped rather than
			// written as a zero post.
			if (actionType == ActionType.BB && num2 == 0m && num3 == 0m)
			{
				return null;
			}
			// Dead money is added to the amount for every type except straddle. A straddle keeps
			// live and dead apart so that CreateRounds can split them.
			if (actionType != ActionType.Straddle && num3 > 0m)
			{
				num2 += num3;
			}
			return new Action
			{
				No = this.actionNumber++,
				Type = actionType,
				SeatNumber = num,
				Player = this.playersBySeat[num].Name,
				Dead = num3,
				Sum = num2
			};
		}

		private ActionType GetActionType(string name)
		{
			if (name == StringTable.GetString(34346))
			{
				return ActionType.Call;
			}
			if (name == StringTable.GetString(34358))
			{
				return ActionType.Check;
			}
			if (name == StringTable.GetString(34372))
			{
				return ActionType.Fold;
			}
			if (name == StringTable.GetString(34384))
			{
				return ActionType.Ante;
			}
			if (name == StringTable.GetString(34404))
			{
				return ActionType.SB;
			}
			if (name == StringTable.GetString(34436))
			{
				return ActionType.BB;
			}
			if (name == StringTable.GetString(34464))
			{
				return ActionType.BB;
			}
			if (name == StringTable.GetString(34492))
			{
				return ActionType.RaiseTo;
			}
			if (name == StringTable.GetString(34506))
			{
				return ActionType.Bet;
			}
			if (name == StringTable.GetString(34516))
			{
				if (this.outputFormat == OutputFormat.BodogPoker)
				{
					return ActionType.BB;
				}
				return ActionType.Straddle;
			}
			return ActionType.Undefined;
		}

		private Cards CreateBoardCards(XElement boardElement, CardsType cardsType)
		{
			string arg = string.Join(StringTable.GetString(34222), from x in boardElement.Descendants(StringTable.GetString(34228))
			select x.Value);
			return new Cards
			{
				Type = cardsType,
				Player = string.Empty,
				Value = this.textTransformer.Transform(arg)
			};
		}

		/// <summary>
		/// Turns each RaiseTo amount from the increment the source records into the seat's running
		/// total for the street. Round 0 holds the forced bets posted before pocket cards, and only
		/// round 1 (the first betting round) starts each seat from that seat's last non-ante post,
		/// less any dead part (a straddle's Sum holds none). Example: BB posts 2 in round 0 and
		/// then raises with Sum 4 in round 1, which becomes RaiseTo 6.
		/// </summary>
		private void AdjustRaiseAmounts(IEnumerable<Round> rounds)
		{
			Round round = rounds.FirstOrDefault((Round r) => r.No == 0);
			if (round == null)
			{
				return;
			}
			// Antes are left out because they do not count toward the amount a seat must match.
			// Only the last remaining post per seat is used as the starting total.
			Dictionary<int, Action[]> preBetActions = (from a in round.Actions
			where a.Type != ActionType.Ante
			group a by a.SeatNumber).ToDictionary((IGrouping<int, Action> a) => a.Key, (IGrouping<int, Action> a) => a.ToArray<Action>());
			foreach (Round current in rounds)
			{
				if (current.No != 0)
				{
					var seatActions = from a in current.Actions
					group a by a.SeatNumber into g
					select new
					{
						Seat = g.Key,
						Actions = g.ToArray<Action>()
					};
					Dictionary<int, decimal> dictionary = new Dictionary<int, decimal>();
					foreach (var current2 in seatActions)
					{
						if (!dictionary.ContainsKey(current2.Seat))
						{
							decimal num = (current.No == 1 && preBetActions.ContainsKey(current2.Seat) && preBetActions[current2.Seat].Any<Action>()) ? (preBetActions[current2.Seat].Last<Action>().Sum - (preBetActions[current2.Seat].Last<Action>().Type == ActionType.Straddle ? 0m : preBetActions[current2.Seat].Last<Action>().Dead)) : 0m;
							dictionary.Add(current2.Seat, num);
						}
						foreach (Action current3 in current2.Actions)
						{
							// This is the seat's total before the current action. A call of 2
							// followed by a raise with Sum 6 gives RaiseTo 8. Every action still
							// adds its original Sum to the total.
							decimal num2 = dictionary[current2.Seat];
							dictionary[current2.Seat] += current3.Sum;
							if (current3.Type == ActionType.RaiseTo)
							{
								current3.Sum += num2;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fast-fold hands can end with no closing record for hero. A fold is appended to the last
		/// round only when hero is seated, no event of that name exists, hero is not all in, hero
		/// has no uncalled amount, and another seat's bet is at least hero's. HandWriter.Write runs on
		/// both the early-return and the append paths.
		/// </summary>
		private void AddHeroFold(Game game)
		{
			Player hero = game.General.Players.FirstOrDefault((Player x) => x.IsHero);
			if (hero == null || XmlHelpers.HasDescendant(this.eventsElement, StringTable.GetString(32070)) || hero.Bet == hero.Chips)
			{
				return;
			}
			decimal num;
			this.uncalledBets.TryGetValue(hero.Seat, out num);
			if (num != 0m)
			{
				return;
			}
			HandWriter handWriter = new HandWriter();
			if (!game.General.Players.Any((Player x) => x != hero && hero.Bet <= x.Bet) || game.Rounds.SelectMany((Round r) => r.Actions).Any((Action a) => a.Player == hero.Name && a.Type == ActionType.Fold))
			{
				handWriter.Write(game, this.limitType);
				return;
			}
			Round round = game.Rounds.Last<Round>();
			Action item = new Action
			{
				Player = hero.Name,
				Type = ActionType.Fold,
				No = this.actionNumber++
			};
			round.Actions.Add(item);
			handWriter.Write(game, this.limitType);
		}

		/// <summary>
		/// Works on the source seat numbers before CompleteHandHistory adds one. maxSeats must
		/// already hold the table size from CreatePlayers.
		/// </summary>
		private void RotateSeats(List<Player> players)
		{
			if (this.buttonElement == null)
			{
				return;
			}
			int value = int.Parse(XmlHelpers.GetDescendant(this.handElement, StringTable.GetString(33704)).Attribute(StringTable.GetString(33750)).Value);
			// Offset that moves hero's seat to the seat given by the button element. C# % can be
			// negative, so the per-player line adds maxSeats before taking the modulo. Example:
			// maxSeats 6, hero 4, target 1 gives num -3, so seat 4 becomes 1 and seat 1 becomes 4.
			// This reads hero's seat attribute unconditionally, so it must be present whenever a
			// button element is set.
			int num = (int.Parse(this.buttonElement.Attribute(StringTable.GetString(34544)).Value) - value) % this.maxSeats;
			foreach (Player current in players)
			{
				current.Seat = (current.Seat + num + this.maxSeats) % this.maxSeats;
			}
		}

		private string GetFileTitle(HandHistory handHistory)
		{
			string tournamentName;
			if (!this.isTournament)
			{
				tournamentName = this.GetTableTitle();
			}
			else
			{
				tournamentName = this.GetTournamentName();
			}
			string path = string.Format(StringTable.GetString(34558), tournamentName, this.reportEntry.GetEntryKey());
			// The '/' is replaced with '-' so the title has no path separator.
			return path.Replace('/', '-').Replace(StringTable.GetString(34578), string.Empty);
		}

		private static string CleanName(string name)
		{
			// A null name passes through as null.
			if (name == null)
			{
				return null;
			}
			return name.Replace(StringTable.GetString(34578), StringTable.GetString(2790));
		}

		private XElement tableElement;
		private XElement gameInfoElement;
		private XElement handElement;
		private XElement eventsElement;
		private XElement buttonElement;
		private int actionNumber;
		private Dictionary<int, Player> playersBySeat;
		private Dictionary<int, string> shownCards;
		private Dictionary<int, decimal> uncalledBets;
		private bool isTournament;
		private bool isFastFold;
		private bool hasMultipleBoards;
		private string limitType;
		private readonly ITextTransformer textTransformer;
		private readonly IHandIdentityService handIdentityService;
		private readonly ITableNameResolver tableNameResolver;
		private int maxSeats;
		private ReportEntry reportEntry;
		private OutputFormat outputFormat;
		private bool heroEliminated;
		private string handId;
		private bool isInitialized;
		private readonly Dictionary<int, Dictionary<int, int>> seatMaps;
	}
}
