-- ValbeDex database (SQLite). Applied once by Application_Start when the database file does not exist.
-- Column names are the entity property names (the data layer maps rows by name).

CREATE TABLE Country (countryID INTEGER PRIMARY KEY, name TEXT NOT NULL, currencyID INTEGER, currSign TEXT, distanceUnitID INTEGER, unit TEXT, isHalal INTEGER NOT NULL DEFAULT 0, rate TEXT, isActive INTEGER NOT NULL DEFAULT 1, modifiedBy INTEGER);
CREATE TABLE City (cityID INTEGER PRIMARY KEY, countryID INTEGER NOT NULL REFERENCES Country(countryID), name TEXT NOT NULL);
CREATE TABLE Currency (currencyID INTEGER PRIMARY KEY, name TEXT NOT NULL, currSign TEXT);
CREATE TABLE DistanceUnit (distanceUnitID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE Title (titleID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE Gender (genderID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE MaritalStatus (maritalStatusID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE AddressType (addressTypeID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE RegistrationStatus (registrationStatusID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE Role (roleID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE UserFilters (filterID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE MealType (typeID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE Rating (ratingID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE OrderStatusType (orderStatusID INTEGER PRIMARY KEY, statusName TEXT NOT NULL);
CREATE TABLE ContactUsStatus (statusID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE ContactUsType (typeID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE NotificationType (notificationTypeID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE NotificationGroup (groupID INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE FeatureRequestStatus (statusID INTEGER PRIMARY KEY, name TEXT NOT NULL);

CREATE TABLE Profile (
  profileID INTEGER PRIMARY KEY, username TEXT, email TEXT, password TEXT,
  firstName TEXT, lastName TEXT, titleID INTEGER, genderID INTEGER, maritalStatusID INTEGER, DOB DATETIME,
  phoneNumber TEXT, profilePhoto TEXT, description TEXT, countryID INTEGER, cityID INTEGER,
  isSeller INTEGER, isFacebook INTEGER NOT NULL DEFAULT 0, isGoogle INTEGER NOT NULL DEFAULT 0, token TEXT,
  isActive INTEGER NOT NULL DEFAULT 1, isDeleted INTEGER NOT NULL DEFAULT 0, createdBy INTEGER, modifiedBy INTEGER,
  lastLogin DATETIME, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP, dateModified DATETIME);
CREATE TABLE UserRole (userRoleID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL REFERENCES Profile(profileID), roleID INTEGER NOT NULL REFERENCES Role(roleID));
CREATE TABLE UserAddress (addressID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL REFERENCES Profile(profileID), addressTypeID INTEGER, address TEXT, cityID INTEGER, countryID INTEGER, isDeleted INTEGER NOT NULL DEFAULT 0, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE Seller (
  sellerID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL UNIQUE REFERENCES Profile(profileID),
  displayTitle TEXT, description TEXT, FolderID TEXT, logo TEXT, banner TEXT, cnicFront TEXT, cnicBack TEXT,
  registrationStatusID INTEGER NOT NULL DEFAULT 2, deliveryRange TEXT, offerDelivery INTEGER NOT NULL DEFAULT 0, deliveryTime INTEGER,
  FoodCategory TEXT, bankName TEXT, accountTitle TEXT, accountNumber TEXT,
  isActive INTEGER NOT NULL DEFAULT 1, isDeleted INTEGER NOT NULL DEFAULT 0, modifiedBy INTEGER, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE RegistrationHistory (registrationHistoryID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL, sellerID INTEGER, registrationStatusID INTEGER NOT NULL, changedBy INTEGER, statusDate DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE Documents (documentID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL, fileName TEXT NOT NULL, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE Category (categoryID INTEGER PRIMARY KEY, name TEXT NOT NULL, description TEXT, isActive INTEGER NOT NULL DEFAULT 1, isDeleted INTEGER NOT NULL DEFAULT 0, createdBy INTEGER, modifiedBy INTEGER, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE SubCategory (subCategoryID INTEGER PRIMARY KEY, categoryID INTEGER REFERENCES Category(categoryID), name TEXT NOT NULL, description TEXT, isActive INTEGER NOT NULL DEFAULT 1, isDeleted INTEGER NOT NULL DEFAULT 0, createdBy INTEGER, modifiedBy INTEGER);
CREATE TABLE Meal (
  mealID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL REFERENCES Profile(profileID), title TEXT, description TEXT,
  price NUMERIC NOT NULL DEFAULT 0, category TEXT, subCategoryID INTEGER, mealTypeID TEXT, deliveryTime INTEGER,
  isActive INTEGER NOT NULL DEFAULT 1, isFeature INTEGER NOT NULL DEFAULT 0, isSpeciality INTEGER NOT NULL DEFAULT 0,
  isDeleted INTEGER NOT NULL DEFAULT 0, modifiedBy INTEGER, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE MealItemTypes (mealItemTypeID INTEGER PRIMARY KEY, mealID INTEGER NOT NULL REFERENCES Meal(mealID), typeID INTEGER NOT NULL, isActive INTEGER NOT NULL DEFAULT 1, isDeleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Gallery (galleryID INTEGER PRIMARY KEY, galleryTypeID INTEGER NOT NULL DEFAULT 1, filename TEXT NOT NULL, title TEXT, mealID INTEGER, dealID INTEGER, sellerID INTEGER, isDeleted INTEGER NOT NULL DEFAULT 0, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE Deal (
  dealID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL REFERENCES Profile(profileID), title TEXT, description TEXT,
  price NUMERIC NOT NULL DEFAULT 0, category TEXT, deliveryTime INTEGER, isDealOftheDay INTEGER NOT NULL DEFAULT 0,
  isActive INTEGER NOT NULL DEFAULT 1, isDeleted INTEGER NOT NULL DEFAULT 0, modifiedBy INTEGER, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE DealItem (itemID INTEGER PRIMARY KEY, dealID INTEGER NOT NULL REFERENCES Deal(dealID), mealID INTEGER NOT NULL REFERENCES Meal(mealID));
CREATE TABLE Package (PackageID INTEGER PRIMARY KEY, SellerID INTEGER NOT NULL REFERENCES Profile(profileID), title TEXT, description TEXT, PackageType INTEGER NOT NULL DEFAULT 1, price NUMERIC NOT NULL DEFAULT 0, image TEXT, isActive INTEGER NOT NULL DEFAULT 1, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE PackageDetail (PackageDetailID INTEGER PRIMARY KEY, PackageID INTEGER NOT NULL REFERENCES Package(PackageID), Week INTEGER, MealTime1 TEXT, MealTime2 TEXT, MealTime3 TEXT, MealTime4 TEXT, MealTime5 TEXT);
CREATE TABLE PackageSubscription (subscriptionID INTEGER PRIMARY KEY, PackageID INTEGER NOT NULL REFERENCES Package(PackageID), profileID INTEGER, StartDate DATETIME, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE Orders (
  orderID INTEGER PRIMARY KEY, orderNumber TEXT, buyerProfileID INTEGER, sellerProfileID INTEGER NOT NULL REFERENCES Profile(profileID),
  orderDate DATETIME DEFAULT CURRENT_TIMESTAMP, price TEXT, orderStatusID INTEGER NOT NULL DEFAULT 0, rating INTEGER,
  deliveryAddress TEXT, comment TEXT, deliveryPrice TEXT, PickUpDate DATETIME, PickUpTime TEXT, countryID INTEGER,
  isDeleted INTEGER NOT NULL DEFAULT 0, modifiedBy INTEGER);
CREATE TABLE OrderItem (orderItemID INTEGER PRIMARY KEY, orderID INTEGER NOT NULL REFERENCES Orders(orderID), mealID INTEGER, dealID INTEGER, title TEXT, quantity INTEGER NOT NULL DEFAULT 1, price NUMERIC NOT NULL DEFAULT 0, totalPrice NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE OrderStatusHistory (orderStatusHistoryID INTEGER PRIMARY KEY, orderID INTEGER NOT NULL REFERENCES Orders(orderID), orderStatusTypeID INTEGER NOT NULL, profileID INTEGER, statusDate DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE UserFavourites (userFavouriteID INTEGER PRIMARY KEY, buyerID INTEGER NOT NULL, sellerID INTEGER NOT NULL, isDeleted INTEGER NOT NULL DEFAULT 0, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE Offer (OfferID INTEGER PRIMARY KEY, coupon TEXT NOT NULL UNIQUE, discount NUMERIC, isActive INTEGER NOT NULL DEFAULT 1);
CREATE TABLE UserOffer (UserOfferID INTEGER PRIMARY KEY, OfferID INTEGER NOT NULL REFERENCES Offer(OfferID), profileID INTEGER NOT NULL, expiryDate DATETIME);

CREATE TABLE Notification (
  notificationID INTEGER PRIMARY KEY, title TEXT, notice TEXT, senderID INTEGER, receiverID INTEGER,
  notificationTypeID INTEGER, groupID INTEGER, countryID INTEGER, cityID INTEGER, noticeDate DATETIME,
  isRead INTEGER NOT NULL DEFAULT 0, isSeller INTEGER NOT NULL DEFAULT 0, isActive INTEGER NOT NULL DEFAULT 1,
  isDeleted INTEGER NOT NULL DEFAULT 0, modifiedBy INTEGER);
CREATE TABLE ContactUs (contactUsID INTEGER PRIMARY KEY, name TEXT, email TEXT, phone TEXT, Address TEXT, query TEXT, profileID INTEGER, typeID INTEGER, statusID INTEGER NOT NULL DEFAULT 1, reply TEXT, modifiedBy INTEGER, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE SubscriptionEmail (SubscriptionID INTEGER PRIMARY KEY, email TEXT NOT NULL UNIQUE, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE FeatureRequest (featureRequestID INTEGER PRIMARY KEY, profileID INTEGER NOT NULL, startDate DATETIME, endDate DATETIME, note TEXT, amount NUMERIC, statusID INTEGER NOT NULL DEFAULT 1, payed INTEGER NOT NULL DEFAULT 0, approvedBy INTEGER, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE LogTimeline (logTimelineID INTEGER PRIMARY KEY, profileID INTEGER, name TEXT, description TEXT, IPAddress TEXT, machineSignature TEXT, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);

-- Look-ups and the literal ids the code relies on.
INSERT INTO Currency VALUES (1, 'Pakistani Rupee', 'Rs'), (2, 'UAE Dirham', 'AED'), (3, 'US Dollar', '$');
INSERT INTO DistanceUnit VALUES (1, 'km'), (2, 'mile');
INSERT INTO Country (countryID, name, currencyID, currSign, distanceUnitID, unit, isHalal, rate) VALUES
  (1, 'Pakistan', 1, 'Rs', 1, 'km', 1, '1'), (2, 'United Arab Emirates', 2, 'AED', 1, 'km', 1, '1'), (3, 'United States', 3, '$', 2, 'mile', 0, '1');
INSERT INTO City (cityID, countryID, name) VALUES (1, 1, 'Karachi'), (2, 1, 'Lahore'), (3, 2, 'Dubai'), (4, 2, 'Abu Dhabi'), (5, 2, 'Sharjah'), (6, 3, 'New York');
INSERT INTO Title VALUES (1, 'Mr'), (2, 'Mrs'), (3, 'Ms');
INSERT INTO Gender VALUES (1, 'Male'), (2, 'Female');
INSERT INTO MaritalStatus VALUES (1, 'Single'), (2, 'Married');
INSERT INTO AddressType VALUES (1, 'Home'), (2, 'Office'), (3, 'Kitchen');
INSERT INTO RegistrationStatus VALUES (1, 'New'), (2, 'Submitted'), (3, 'Approved'), (4, 'Rejected'), (5, 'Blocked'), (6, 'Register again');
INSERT INTO Role VALUES (1, 'Administrator'), (3, 'Seller'), (4, 'Buyer');
INSERT INTO UserFilters VALUES (1, 'All'), (2, 'Active'), (3, 'Inactive');
INSERT INTO MealType VALUES (1, 'Breakfast'), (2, 'Lunch'), (3, 'Dinner'), (4, 'Snack'), (5, 'Dessert');
INSERT INTO Rating VALUES (1, '1'), (2, '2'), (3, '3'), (4, '4'), (5, '5');
INSERT INTO OrderStatusType VALUES (1, 'Placed'), (2, 'Paid'), (3, 'Accepted'), (4, 'Preparing'), (5, 'Dispatched'), (6, 'Delivered'), (7, 'Rejected');
INSERT INTO ContactUsStatus VALUES (1, 'New'), (2, 'In progress'), (3, 'Replied'), (4, 'Closed');
INSERT INTO ContactUsType VALUES (1, 'Query'), (2, 'Complaint'), (3, 'Suggestion');
INSERT INTO NotificationType VALUES (1, 'Announcement'), (2, 'Notification');
INSERT INTO NotificationGroup VALUES (1, 'Dashboard'), (2, 'Sellers'), (3, 'Buyers');
INSERT INTO FeatureRequestStatus VALUES (1, 'Requested'), (2, 'Approved'), (3, 'Rejected');
INSERT INTO Category (categoryID, name, description) VALUES (1, 'Pakistani', 'Home-cooked Pakistani food'), (2, 'Arabic', 'Arabic home food'), (3, 'Desserts', 'Sweets and desserts');
INSERT INTO SubCategory (subCategoryID, categoryID, name) VALUES (1, 1, 'Curries'), (2, 1, 'Rice'), (3, 2, 'Grills'), (4, 3, 'Cakes');
-- The administrator: username "admin", password "Admin@123" (encrypted by Utilities.Encryption).
INSERT INTO Profile (profileID, username, email, password, firstName, lastName, isSeller) VALUES (1, 'admin', 'admin@valbedex.local', 'f42a473d7f08ada2877fb163f4b21f60', 'Site', 'Administrator', 0);
INSERT INTO UserRole (profileID, roleID) VALUES (1, 1);
