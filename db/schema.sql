-- The back end's tables: the plainest columns the code needs. Loaded by start.sh into a new database.

create table timezone (
    timezone_id serial primary key,
    code text not null,
    name text not null default ''
);

create table company (
    company_id serial primary key,
    uid text not null unique,
    name text not null default ''
);

create table person (
    person_id serial primary key,
    username text not null unique,
    password_hash text not null default '',
    email text,
    first_name text,
    last_name text,
    mobile text,
    timezone_id int,
    default_pharmacy_id int,
    default_mobile_language_id int,
    min_favorite_pharmacy int,
    gender text,
    skin_type int not null default 0,
    favorite int not null default 0,
    preferences text,
    interestedin int not null default 0,
    birthdate timestamp,
    employee_code text,
    device_type text,
    device_token text
);

create table company_person (
    company_id int not null references company,
    person_id int not null references person,
    primary key (company_id, person_id)
);

create table store (
    store_id serial primary key,
    company_id int not null references company,
    name text not null default '',
    description text
);

create table role (
    role_id serial primary key,
    company_id int references company,
    description text not null default ''
);

create table store_person (
    store_id int not null references store,
    person_id int not null references person,
    role_id int references role,
    primary key (store_id, person_id)
);

create table item_cart (
    item_cart_id serial primary key,
    company_id int not null references company,
    person_id int not null references person,
    item_id int not null,
    quantity int not null default 1,
    created_date timestamp not null default now()
);

-- Marketplace: item categories, items, reviews, orders, wallet balance, gifts and points, Shopify import
create table item_category (
    item_category_id serial primary key,
    company_id int not null references company,
    parent_id int not null default 0,
    name text not null,
    description text,
    image text
);

create table item (
    item_id serial primary key,
    company_id int not null references company,
    item_category_id int not null references item_category,
    name text not null,
    description text,
    price numeric not null default 0,
    reward_points numeric not null default 0,
    image text
);

create table item_review (
    item_review_id serial primary key,
    company_id int not null references company,
    item_id int not null references item,
    person_id int not null references person,
    comment text,
    rating int not null,
    created_date timestamp not null default now(),
    unique (item_id, person_id)
);

create table marketplace_order (
    order_id serial primary key,
    company_id int not null references company,
    person_id int not null references person,
    deliver_option_id int not null default 0,
    code text not null default upper(substr(md5(random()::text), 1, 12)),
    paid boolean not null default false,
    created_date timestamp not null default now()
);

create table marketplace_order_item (
    order_id int not null references marketplace_order,
    item_id int not null references item,
    quantity int not null,
    price numeric not null,
    reward_points numeric not null
);

create table wallet_balance (
    company_id int not null references company,
    person_id int not null references person,
    balance numeric not null default 0,
    primary key (company_id, person_id)
);

create table gift (
    gift_id serial primary key,
    company_id int not null references company,
    name text not null,
    description text,
    points numeric not null,
    image text
);

create table gift_order (
    order_id serial primary key,
    company_id int not null references company,
    person_id int not null references person,
    gift_id int not null references gift,
    quantity int not null,
    points numeric not null,
    created_date timestamp not null default now()
);

create table shopify_product (
    shopify_product_id bigint primary key,
    title text,
    body_html text,
    vendor text,
    product_type text,
    price numeric,
    updated_date timestamp not null default now()
);

create table shopify_api_log (
    shopify_api_log_id serial primary key,
    api_url text,
    api_name text,
    response text,
    source text,
    username text,
    status_code text,
    created_date timestamp not null default now()
);

-- Mobile app: points of interest, languages, notification preferences
create table poi (
    poi_id serial primary key,
    company_id int not null references company,
    name text not null default '',
    address text,
    postcode text,
    location text,
    latitude double precision,
    longitude double precision,
    phone text
);

create table mobile_language (
    mobile_language_id serial primary key,
    code text not null,
    title text not null default ''
);

create table mobile_language_translation (
    translation_id serial primary key,
    company_id int not null references company,
    mobile_language_id int not null references mobile_language,
    key text not null,
    value text,
    modified_date timestamp not null default now()
);

create table notification_preference (
    person_id int not null references person,
    company_id int not null references company,
    notification_type text not null,
    is_enabled boolean not null default true,
    primary key (person_id, company_id, notification_type)
);

-- Scorecard and SPIF imports
create table scorecard_import_token (
    token uuid primary key default gen_random_uuid(),
    company_id int not null,
    created timestamp not null default now()
);

create table scorecard_import_stage (
    token uuid not null references scorecard_import_token,
    company_id int not null,
    kpi_code text not null,
    store_code text not null,
    period timestamp not null,
    value numeric not null,
    primary key (token, kpi_code, store_code, period)
);

create table scorecard_value (
    company_id int not null,
    kpi_code text not null,
    store_code text not null,
    period timestamp not null,
    value numeric not null,
    primary key (company_id, kpi_code, store_code, period)
);

create table spif_import_token (
    token uuid primary key default gen_random_uuid(),
    created timestamp not null default now()
);

create table spif_import_stage (
    token uuid not null references spif_import_token,
    company_id int not null,
    spif_code text not null,
    employee_code text not null,
    period timestamp not null,
    amount numeric not null,
    primary key (token, spif_code, employee_code, period)
);

create table spif_value (
    company_id int not null,
    spif_code text not null,
    employee_code text not null,
    period timestamp not null,
    amount numeric not null,
    primary key (company_id, spif_code, employee_code, period)
);

-- Questionnaires: questionnaires of a company, shown to the people of the stores they are assigned to; mobile answers
create table questionnaire (
    questionnaire_id serial primary key,
    company_id int not null references company,
    name text not null default '',
    description text,
    active boolean not null default true
);

create table questionnaire_store (
    questionnaire_id int not null references questionnaire,
    store_id int not null references store,
    primary key (questionnaire_id, store_id)
);

create table questionnaire_section (
    section_id serial primary key,
    questionnaire_id int not null references questionnaire,
    title text not null default '',
    sort_order int not null default 0
);

create table questionnaire_question (
    question_id serial primary key,
    section_id int not null references questionnaire_section,
    text text not null default '',
    question_type text not null default 'choice',
    required boolean not null default false,
    sort_order int not null default 0
);

create table questionnaire_option (
    option_id serial primary key,
    question_id int not null references questionnaire_question,
    text text not null default '',
    score numeric not null default 0,
    sort_order int not null default 0
);

create table questionnaire_answer (
    questionnaire_answer_id serial primary key,
    mobile_answer_id uuid not null unique,
    questionnaire_id int not null references questionnaire,
    company_id int not null references company,
    person_id int not null references person,
    store_id int references store,
    score numeric not null default 0,
    created_date timestamp not null default now()
);

create table questionnaire_answer_detail (
    questionnaire_answer_id int not null references questionnaire_answer,
    question_id int not null references questionnaire_question,
    option_id int references questionnaire_option,
    value text
);

-- App configuration, home page and events
create table app_configuration_settings (
    settings_id serial primary key,
    company_id int not null references company,
    is_default boolean not null default true,
    ios_minimum_version_required text,
    app_display_name text,
    icon text,
    logo text,
    support_email text,
    min_favorite_pharmacy int not null default 0
);

create table home_page_item (
    item_id serial primary key,
    company_id int not null references company,
    title text not null default '',
    description text,
    link_url text,
    sort_order int not null default 0,
    image bytea
);

create table event_category (
    category_id serial primary key,
    company_id int not null references company,
    parent_id int references event_category,
    name text not null default '',
    sort_order int not null default 0
);

create table mag_event (
    event_id serial primary key,
    company_id int not null references company,
    category_id int not null references event_category,
    title text not null default '',
    description text,
    location text,
    start_date timestamptz not null,
    end_date timestamptz,
    status int not null default 1
);

create table mag_event_participant (
    event_id int not null references mag_event,
    person_id int not null references person,
    participate boolean not null,
    primary key (event_id, person_id)
);

-- Product catalogue and search items (ProductController, SearchItemController)
create table mag_product_category (
    id serial primary key,
    company_id int not null references company,
    parent_id int not null default 0,
    name text not null default '',
    description text,
    image_url text,
    status int not null default 1
);

create table mag_product (
    id serial primary key,
    company_id int not null references company,
    mag_product_category_id int references mag_product_category,
    name text not null default '',
    description text,
    image_url text,
    price numeric(12,2),
    favorite_count int not null default 0
);

create table mag_product_related (
    mag_product_id int not null references mag_product,
    related_product_id int not null references mag_product,
    primary key (mag_product_id, related_product_id)
);

create table mag_product_person_favorite (
    mag_product_id int not null references mag_product,
    person_id int not null references person,
    company_id int not null references company,
    created_date timestamp not null default now(),
    primary key (mag_product_id, person_id)
);

create table search_category (
    id serial primary key,
    company_id int not null references company,
    parent_id int not null default 0,
    name text not null default '',
    description text,
    image_url text
);

create table search_item (
    id serial primary key,
    search_category_id int not null references search_category,
    name text not null default '',
    description text,
    url text
);

-- My tasks (MyTasksController): tasks, their assignees, files, feedback, comments, task lists, permissions
create table department (
    department_id serial primary key,
    company_id int not null references company,
    description text not null default ''
);

create table task_category (
    category_id serial primary key,
    company_id int not null references company,
    description text not null default ''
);

create table task (
    task_id serial primary key,
    company_id int not null references company,
    store_id int not null,
    parent_task_id int references task on delete cascade,
    title text not null default '',
    description text,
    status int not null default 35,
    priority int not null default 20,
    assignment_type int not null default 10,
    completion_type int not null default 60,
    required_file_type text,
    task_action_header_id int not null default 0,
    task_action_name text,
    task_action_description text,
    department int references department,
    category_id int references task_category,
    questionnaire_id int,
    quick_response text,
    estimated_time int,
    start_date timestamp,
    due_date timestamp,
    create_user int not null references person,
    assigned_to int references person,
    dropbox_taken boolean not null default false,
    comments text,
    done_date timestamp
);

create table task_assignee (
    task_id int not null references task on delete cascade,
    person_id int not null references person,
    primary key (task_id, person_id)
);

create table files (
    file_id serial primary key,
    file_name text not null default '',
    file_data bytea not null
);

create table task_file (
    task_id int not null references task on delete cascade,
    task_action_header_id int not null default 0,
    record_id int not null,
    file_name text not null default '',
    file_extension text
);

create table task_feedback (
    feedback_id serial primary key,
    task_id int not null references task on delete cascade,
    person_id int not null references person,
    file_name text not null default '',
    file_data bytea not null
);

create table task_comment (
    comment_id serial primary key,
    task_id int not null references task on delete cascade,
    person_id int not null references person,
    store_id int not null,
    username text not null default '',
    comment text not null default '',
    create_date timestamp not null default now()
);

create table work_shift (
    store_id int not null references store,
    person_id int not null references person,
    work_date date not null,
    primary key (store_id, person_id, work_date)
);

create table role_permission (
    role_id int not null references role,
    module int not null,
    permission int not null,
    primary key (role_id, module, permission)
);

create table task_list_library (
    library_id serial primary key,
    company_id int not null references company,
    name text not null default '',
    description text
);

create table task_template (
    task_template_id serial primary key,
    library_id int not null references task_list_library,
    company_id int not null references company,
    title text not null default '',
    description text,
    priority int not null default 20,
    estimated_time int
);

create table company_tasklist (
    company_tasklist_id serial primary key,
    company_id int not null references company,
    task_template_id int references task_template,
    title text not null default '',
    description text,
    comments text,
    quality_value text,
    quality text,
    start_time text,
    end_time text,
    start_date timestamp,
    deadline timestamp,
    true_false boolean not null default false,
    status int not null default 35,
    create_user int not null references person
);

-- Profile, addresses, notifications and wallet (ProfileController, MyAppNotificationController, MyWalletController)

create table person_image (
    person_id int primary key references person,
    image bytea not null,
    image_thumbnail bytea not null
);

create table member_custom_field (
    custom_field_id serial primary key,
    company_id int not null references company,
    name text not null
);

create table member_custom_field_value (
    custom_field_id int not null references member_custom_field,
    person_id int not null references person,
    value text,
    primary key (custom_field_id, person_id)
);

create table user_favourite_poi (
    person_id int not null references person,
    company_id int not null references company,
    poi_id int not null references poi,
    primary key (person_id, company_id, poi_id)
);

create table user_address (
    user_address_id serial primary key,
    company_id int not null references company,
    person_id int not null references person,
    name text,
    address text,
    city text,
    postcode text,
    country text,
    phone text,
    is_default boolean not null default false
);

create table mobileapp_background_notification_queue (
    id serial primary key,
    company_id int not null references company,
    person_id int not null references person,
    title text,
    message text,
    status int not null default 0,
    create_date timestamp not null default now()
);

create table push_queue (
    push_id serial primary key,
    company_id int not null references company,
    person_id int not null references person,
    title text,
    message text,
    status int not null default 0,
    create_date timestamp not null default now()
);
