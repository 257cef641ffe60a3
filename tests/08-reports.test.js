// Reports, SMTP settings and report requests. The refused licence hides them from the
// menu, so each screen is opened through its menu mode (leftpanel(n) and a refresh postback).
const { test } = require('node:test');
const assert = require('node:assert');
const { adminSession, click, mode, sql, settle } = require('./page');

// Saves through the page methods, which end in a refresh back to the list.
async function save(page, t) {
    await page.click(`#saveedit${t}`);
    await page.waitForSelector(`#admintable${t}`);
    await settle(page);
}

const message = page => page.waitForFunction(() => document.getElementById('erroradmin').textContent)
    .then(() => page.textContent('#erroradmin'));
const inputs = (page, ids) => Promise.all(ids.map(id => page.inputValue(`#${id}`)));
const rowOf = (page, name) => page.$$eval('[id^=admincell6_][id$=_2]',
    (cells, n) => cells.find(c => c.textContent.trim() === n).id.split('_')[1], name);

// A new report on Monday, Wednesday and Friday for a queue made through the queue form.
async function addReport(page, name, queue, to = 'boss@example.com') {
    if (sql(`select count(*) from svg_ta_queuenames where queuename = '${queue}' and active = 1`) === '0') {
        await mode(page, 4);
        await click(page, '#butadminadd4');
        await page.fill('#queuename', queue);
        await save(page, 4);
    }
    await mode(page, 6);
    await click(page, '#butadminadd6');
    await page.fill('#namereport', name);
    for (const day of ['#monday', '#wednesday', '#friday']) await page.check(day);
    await page.fill('#torecipients', to);
    await page.type('#genlsearchbox_6', queue);
    await page.check('#genltabheadercheck_6');
    await page.click('#right1_6');
}

test('SMTP: opening seeds the PBX mail settings, a save without the password is refused and the fields stay usable, Save protects the password, the form reopens with the values', () => adminSession(async page => {
    await mode(page, 7);
    assert.deepStrictEqual(await inputs(page, ['mailserver', 'smtpport', 'orgadr']), ['mail.example.org', '25', 'voicemail@example.org']);
    assert.strictEqual(sql('select server || port from svg_ta_smtpconfigurations'), 'mail.example.org25');
    await page.fill('#mailserver', 'smtp.example.net');
    await page.check('#enableauth');
    await page.fill('#smtpusername', 'mailer');
    await click(page, '#savesmtp');
    assert.strictEqual(await message(page), 'Please enter the password.');
    await page.fill('#smtppassword', 'secret'.repeat(60)); // protected, longer than 512 bytes
    await click(page, '#savesmtp');
    assert.strictEqual(await message(page), 'The e-mail settings have been saved.');
    assert.strictEqual(sql("select authorisation || username || instr(password, 'secret') from svg_ta_smtpconfigurations"), '2mailer0');
    await mode(page, 1);
    await mode(page, 7);
    assert.deepStrictEqual(await inputs(page, ['mailserver', 'smtpusername']), ['smtp.example.net', 'mailer']);
    assert.ok(await page.isChecked('#enableauth'));
}));

test('a report is added with its schedule, recipients and queue, reopens with them, and an edit is stored', () => adminSession(async page => {
    await addReport(page, 'Daily &amp; report', 'Report queue');
    await page.selectOption('#language', '1');
    await page.fill('#frequencyexecutiontime', '07:15');
    await page.selectOption('#interval_in_minutes', '30');
    await page.fill('#starttime_officehours', '09:00');
    await page.fill('#ccrecipients', 'cc@example.com');
    await page.check('#userstatistics');
    await save(page, 6);
    await page.check(`#admincheck6_${await rowOf(page, 'Daily &amp; report')}`);
    await click(page, '#butadminedit6');
    assert.strictEqual(await page.textContent('#lab10008'), 'Edit report Daily &amp; report');
    assert.deepStrictEqual(await inputs(page, ['namereport', 'language', 'frequencytype', 'frequencyexecutiontime', 'interval_in_minutes',
        'starttime_officehours', 'endtime_officehours', 'torecipients', 'ccrecipients', 'bccrecipients']),
        ['Daily &amp; report', '1', '0', '07:15', '30', '09:00', '18:00', 'boss@example.com', 'cc@example.com', '']);
    assert.deepStrictEqual(await page.$$eval('[id^=genrtabdatacell_6_][id$=_2]', c => c.filter(x => x.offsetParent).map(x => x.textContent.trim())), ['Report queue']);
    assert.ok(await page.isChecked('#wednesday') && !(await page.isChecked('#tuesday')) && await page.isChecked('#userstatistics'));

    await page.selectOption('#frequencytype', '1');
    assert.ok(await page.isVisible('#labreportinfow') && !(await page.isVisible('#labreportinfod')));
    await page.fill('#endtime_officehours', '12:30 pm');
    await save(page, 6);
    assert.strictEqual(sql("select frequencytype, substr(endtime_officehours, 12, 5) from svg_ta_reportdefinitions where name = 'Daily &amp; report'"), '1|12:30');
}));

test('delete removes the report and its queue rows', () => adminSession(async page => {
    await addReport(page, 'Doomed report', 'Report queue');
    await save(page, 6);
    const id = sql("select reportid from svg_ta_reportdefinitions where name = 'Doomed report'");
    assert.strictEqual(sql(`select count(*) from svg_ta_reportqueues where reportid = ${id}`), '1');
    await page.check(`#admincheck6_${await rowOf(page, 'Doomed report')}`);
    await click(page, '#butadmindelete6');
    await page.click('#realdel6');
    await page.waitForFunction(() => !/Doomed/.test(document.getElementById('admintable6').textContent));
    assert.strictEqual(sql(`select count(*) from svg_ta_reportdefinitions where reportid = ${id}`), '0');
    assert.strictEqual(sql(`select count(*) from svg_ta_reportqueues where reportid = ${id}`), '0');
}));

test('a report with a bad recipient address is refused', () => adminSession(async page => {
    await addReport(page, 'Refused report', 'Report queue', 'boss@example.com;no-address');
    await page.click('#saveedit6');
    assert.strictEqual(await message(page), "The e-mail address 'no-address' is not valid.");
    assert.strictEqual(sql("select count(*) from svg_ta_reportdefinitions where name = 'Refused report'"), '0');
}));

test('a report request offers the time frames since the queue data began and is stored', () => adminSession(async page => {
    await addReport(page, 'Requested report', 'Request queue');
    await save(page, 6);
    const id = sql("select reportid from svg_ta_reportdefinitions where name = 'Requested report'");
    // svg_ta_queue is written by the queue runtime: one queue start yesterday evening.
    const day = new Date(Date.now() - 86400000), [y, m, d] = [day.getFullYear(), day.getMonth() + 1, day.getDate()];
    const two = n => String(n).padStart(2, '0');
    sql(`insert into svg_ta_queue select queuenameid, '${y}-${two(m)}-${two(d)} 20:00:00.000' from svg_ta_queuenames where queuename = 'Request queue'`, true);
    await mode(page, 8);
    await page.selectOption('#droprep8', id);
    await page.waitForFunction(() => document.getElementById('timeframe8').options.length > 1);
    const frames = await page.$$eval('#timeframe8 option', o => o.map(x => x.value));
    assert.strictEqual(frames.pop(), `${d}-${m}-${y}`);
    await page.selectOption('#timeframe8', `${d}-${m}-${y}`);
    await page.click('#dorequest');
    assert.strictEqual(await message(page), 'The report has been requested and will be sent by e-mail shortly.');
    assert.strictEqual(sql(`select request from svg_ta_reportrequests where reportid = ${id}`), `${d}-${m}-${y}`);
}));
